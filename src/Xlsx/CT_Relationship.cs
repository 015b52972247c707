/*
 * Reads one Relationship element. Id, Type and Target get their own fields, and every other
 * attribute or child element is kept as read. CT_Relationships holds these objects in order, scans
 * their Id when numbering a new one, and also builds them itself without a reader.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// One relationship of a part: its Id, its type URI and its target. Other attributes, such as
    /// TargetMode, are kept as read.
    /// </summary>
    internal class CT_Relationship : XlsxBase
    {
        /// <summary>
        /// Expected in the form "rIdN". An Id of any other form is kept, but it plays no part when
        /// CT_Relationships picks the next number.
        /// </summary>
        internal XlsxBaseAttr Id;
        internal XlsxBaseAttr Type;
        internal XlsxBaseAttr Target;

        public CT_Relationship()
            : base()
        {
        }

        public CT_Relationship(XmlReader reader, XlsxBase parent)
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
                        case "Id":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.Id, reader);
                            break;
                        case "Type":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.Type, reader);
                            break;
                        case "Target":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.Target, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
                }
                reader.MoveToElement();
            }
            // A self-closing element has no end tag of its own, so reading on would walk into the
            // next Relationship.
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            while (reader.Read())
            {
                // The first end tag met closes this element, as long as each child is read through
                // its own end when it is appended.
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
