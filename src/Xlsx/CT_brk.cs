/*
 * Reads one brk element of a page-break list. The id, max and man attributes go to their own
 * fields, and any other attribute and every child are kept as read. The id is also parsed to a
 * number while reading.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// One page break. internalId is the id as a number, the key CT_colBreaks sorts by.
    /// </summary>
    internal class CT_brk : XlsxBase
    {
        internal XlsxBaseAttr id;
        internal XlsxBaseAttr max;
        internal XlsxBaseAttr man;
        /// <summary>
        /// Stays 0 when id is missing or is not a whole number, because int.TryParse sets its out
        /// value to 0 on failure. For example, "12" gives 12 and "x" gives 0.
        /// </summary>
        internal int internalId;

        public CT_brk()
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
                        case "id":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.id, reader);
                            // Default int parsing allows a sign and surrounding spaces, so " -3 "
                            // gives -3.
                            int.TryParse(this.id.value, out this.internalId);
                            break;
                        case "max":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.max, reader);
                            break;
                        case "man":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.man, reader);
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
                    // Children are kept in document order, with no element singled out.
                    this.AppendDefaultNodeList(reader, null, -1, false);
                }
            }
            return true;
        }
    }
}
