/*
 * Reads one rich-text run: its attributes go to LearnAttribute, each child element goes to
 * AppendDefaultNodeList, and the t field keeps a reference to the t child.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// One run of rich text: its text in t and its font in rPr, which is kept as read.
    /// </summary>
    internal class CT_r : XlsxBase
    {
        internal XlsxBase t;

        public CT_r()
            : base()
        {
        }

        /// <summary>
        /// The parent is attached before parsing, so it is already in place while the element is
        /// read.
        /// </summary>
        public CT_r(XmlReader reader, XlsxBase parent)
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
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement == true)
            {
                // A self-closing run has no children, so t stays null.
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
                        case "t":
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            // Relies on AppendDefaultNodeList having just appended the node at the
                            // end of childNodeList. With several t children, t ends up as the last
                            // one; with none, it stays null.
                            this.t = this.childNodeList[this.childNodeList.Count - 1];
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
