/*
 * Reads the bookViews element of the workbook. Each workbookView child becomes a CT_workbookView
 * array child, while any other child and every attribute is kept as read. Apart from its
 * constructors, reading is all this class does.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// Container for the workbookView elements, each kept as an array child.
    /// </summary>
    internal class CT_bookViews : XlsxBase
    {
        public CT_bookViews()
            : base()
        {
        }

        public CT_bookViews(XmlReader reader, XlsxBase parent)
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
                    this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                }
                // Returns the reader to the element from its attributes, so the IsEmptyElement
                // test below checks the element and not its last attribute.
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            while (reader.Read())
            {
                // The loop ends at the first end tag, which is this element's own as long as each
                // child has been read up to its end.
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "workbookView":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_workbookView>(reader);
                            break;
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
