/*
 * Reads one workbookView element, keeping activeTab and firstSheet as typed attributes and
 * learning any other attribute and child element so they are written back as read.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// One window of the workbook: the active tab and the first tab shown.
    /// </summary>
    internal class CT_workbookView : XlsxBase
    {
        internal XlsxBaseAttr activeTab;
        internal XlsxBaseAttr firstSheet;

        public CT_workbookView()
            : base()
        {
        }

        /// <summary>
        /// Links the node to its parent before reading, then fills it from a reader placed on the
        /// workbookView element.
        /// </summary>
        public CT_workbookView(XmlReader reader, XlsxBase parent)
            : this()
        {
            this.SetParent(parent, null);
            this.GetElementData(reader);
        }

        internal override bool GetElementData(System.Xml.XmlReader reader)
        {
            this.SetOriginalNodeName(reader);
            if (reader.HasAttributes == true)
            {
                for (int i = 0, end = reader.AttributeCount; i < end; ++i)
                {
                    reader.MoveToAttribute(i);
                    switch (reader.Name)
                    {
                        // activeTab and firstSheet stay null when the attribute is absent.
                        case "activeTab":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.activeTab, reader);
                            break;
                        case "firstSheet":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.firstSheet, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
                }
                // Moves back from the last attribute to the element so that IsEmptyElement and
                // Read start from the element itself.
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            // The loop ends at the first end tag, which is this element's own when every child
            // handler leaves the reader on its child's end.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            return true;
        }
    }
}
