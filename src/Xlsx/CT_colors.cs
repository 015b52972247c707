/*
 * Reads a colors element and keeps its attributes and children. An indexedColors child is parsed
 * as a CT_indexedColors and is also exposed through the indexedColors field, while any other child
 * goes to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The colours of the part: indexedColors is the palette; mruColors is kept as read.
    /// </summary>
    internal class CT_colors : XlsxBase
    {
        /// <summary>
        /// Typed as XlsxBase but set only to the CT_indexedColors read below; it stays null when
        /// the element has no indexedColors child.
        /// </summary>
        internal XlsxBase indexedColors;

        public CT_colors()
            : base()
        {
        }

        internal override bool GetElementData(System.Xml.XmlReader reader)
        {
            // The macro takes a typed ref, so the child is parsed into this local first and then
            // copied to the field.
            CT_indexedColors indexedColorsNode = null;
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
                        case "indexedColors":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_indexedColors>(ref indexedColorsNode, reader);
                            this.indexedColors = indexedColorsNode;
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
