/*
 * Reads one col element, keeping min, max and style as typed attributes and every other attribute
 * and child element as read. min and max are also parsed to integers so that CT_cols.GetColXfNo
 * can test a column against the range without parsing the text again.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// One column range. min and max are one-based, as the file writes them.
    /// </summary>
    internal class CT_col : XlsxBase
    {
        internal XlsxBaseAttr min;
        internal XlsxBaseAttr max;
        internal XlsxBaseAttr style;
        /// <summary>
        /// An attribute that is never read leaves -1, and with max at -1 the range holds no column,
        /// since sx + 1 is at least 1 for any zero-based column.
        /// </summary>
        internal int internalMin = -1;
        internal int internalMax = -1;

        public CT_col()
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
                    switch (reader.Name)
                    {
                        case "min":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.min, reader);
                            // int.TryParse sets 0 when the text is not a number, so a min of "x"
                            // gives internalMin 0, not -1.
                            int.TryParse(this.min.value, out this.internalMin);
                            break;
                        case "max":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.max, reader);
                            int.TryParse(this.max.value, out this.internalMax);
                            break;
                        case "style":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.style, reader);
                            // style stays as text here; GetColXfNo parses it each time it is
                            // asked.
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
                    this.AppendDefaultNodeList(reader, null, -1, false);
                }
            }
            return true;
        }
    }
}
