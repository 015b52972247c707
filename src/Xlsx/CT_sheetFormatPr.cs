/*
 * Reads the sheetFormatPr element. customHeight and defaultRowHeight are kept as XlsxBaseAttr
 * fields without being converted to numbers or flags; every other attribute goes to LearnAttribute
 * and every child element goes to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// The sheet's row and column defaults. customHeight="1" makes rows written later take
    /// defaultRowHeight.
    /// </summary>
    internal class CT_sheetFormatPr : XlsxBase
    {
        internal XlsxBaseAttr customHeight;
        internal XlsxBaseAttr defaultRowHeight;

        public CT_sheetFormatPr()
            : base()
        {
        }

        /// <summary>
        /// The parent is attached before the element is read, so it is in place throughout parsing.
        /// </summary>
        public CT_sheetFormatPr(XmlReader reader, XlsxBase parent)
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
                        case "customHeight":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.customHeight, reader);
                            break;
                        case "defaultRowHeight":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.defaultRowHeight, reader);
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
            // Ends at the first end tag, which is this element's own as long as each child is read
            // through its own end tag.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
                // Every child element takes the default path, since this class keeps no field for
                // any child.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    this.AppendDefaultNodeList(reader, null, -1, false);
                }
            }
            return true;
        }
    }
}
