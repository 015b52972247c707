/*
 * Reads a dxfs element and keeps its attributes. Each dxf child is parsed as a CT_dxf, and any
 * other child is passed to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The differential formats; a dxf's position is the dxfId that conditional formats refer to.
    /// </summary>
    internal class CT_dxfs : XlsxBase
    {
        public CT_dxfs()
            : base()
        {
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
            // An empty dxfs has no end tag; returning here keeps the reader from moving into the
            // next sibling.
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // The first EndElement at this level is taken as the dxfs close, so each
                    // CT_dxf must leave the reader on its own end.
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "dxf":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_dxf>(reader);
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
