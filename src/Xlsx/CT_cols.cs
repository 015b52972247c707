/*
 * Reads a cols element into CT_col children and answers which style applies to a given column.
 * GetElementData parses each col child as a CT_col. GetColXfNo then walks those ranges in order,
 * tests the column against each range's parsed bounds, and returns the style of the first range
 * that holds it.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// The column ranges of the sheet, each a CT_col in mainNodeList in document order.
    /// </summary>
    internal class CT_cols : XlsxBase
    {
        public CT_cols()
            : base()
        {
        }

        /// <summary>
        /// Builds and parses in one step from a reader positioned on the cols element, attaching
        /// the parent first.
        /// </summary>
        public CT_cols(XmlReader reader, XlsxBase parent)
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
                        case "col":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_col>(reader);
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The style of the range holding zero-based column sx, -1 when no range holds it or the
        /// range has no style.
        /// </summary>
        internal int GetColXfNo(int sx)
        {
            for (int i = 0, end = this.GetMainChildCount(); i < end; ++i)
            {
                CT_col col = (CT_col)this.mainNodeList[i];
                // The bounds are one-based and inclusive: sx 2 is column 3, which a range with min
                // 2 and max 4 holds.
                if (col.internalMin <= sx + 1 && sx + 1 <= col.internalMax)
                {
                    int xfno = -1;
                    if (XlsxBaseAttr.IsValid(col.style) == true && int.TryParse(col.style.value, out xfno) == true)
                    {
                        return xfno;
                    }
                    // The first range that holds the column decides, so a later range with a style
                    // is never consulted; a style that is not a number also gives -1.
                    return -1;
                }
            }
            return -1;
        }
    }
}
