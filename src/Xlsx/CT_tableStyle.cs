/*
 * Reads one custom table style, keeping its name attribute typed for lookup by name and everything
 * else as learned attributes and default child nodes.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    internal class CT_tableStyle : XlsxBase
    {
        /// <summary>
        /// Null when the element has no name attribute; SearchTableStyleNo then passes this style
        /// over.
        /// </summary>
        internal XlsxBaseAttr name;

        public CT_tableStyle()
            : base()
        {
        }

        /// <summary>
        /// With only the parameterless constructor, this method is the single way the node is
        /// filled from a reader, and its caller must place the reader on the tableStyle element
        /// first.
        /// </summary>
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
                        case "name":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.name, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
                }
                reader.MoveToElement();
            }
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
                    // Every child element is kept untyped, in document order.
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
