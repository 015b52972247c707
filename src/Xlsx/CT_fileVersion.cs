/*
 * Reads a fileVersion element, keeping lastEdited as a typed attribute and every other attribute
 * and child as read.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// The versions of the application that wrote the workbook. lastEdited is never null, because
    /// XlsxBookData tests its value without checking it.
    /// </summary>
    internal class CT_fileVersion : XlsxBase
    {
        /// <summary>
        /// Created up front so that the field is not null even when the attribute is absent.
        /// </summary>
        internal XlsxBaseAttr lastEdited = new XlsxBaseAttr();

        public CT_fileVersion()
            : base()
        {
        }

        /// <summary>
        /// Builds and parses in one step from a reader on the fileVersion element, attaching the
        /// parent first.
        /// </summary>
        public CT_fileVersion(XmlReader reader, XlsxBase parent)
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
                        case "lastEdited":
                            // This is the only place where the object from the initializer can be
                            // replaced, and it is reached only when the attribute is present.
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.lastEdited, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
                }
                reader.MoveToElement();
            }
            // An empty fileVersion has no end tag; returning here keeps the reader on it.
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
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
                        // With only a default branch, every child element is stored as read.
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
