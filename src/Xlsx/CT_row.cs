using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// One row of sheetData, its cells in mainNodeList ordered by column. ry is the zero-based row
    /// index, set from r before the cells are read because each cell takes its row from here.
    /// </summary>
    internal class CT_row : XlsxBase
    {
        internal XlsxBaseAttr r;
        internal XlsxBaseAttr spans;
        internal XlsxBaseAttr s;
        internal XlsxBaseAttr ht;
        internal XlsxBaseAttr hidden;
        internal XlsxBaseAttr customHeight;

        internal int ry;
        /// <summary>
        /// The column of the last cell read; a cell without r takes the next one, so it starts
        /// before the first column.
        /// </summary>
        internal int defrx = -1;

        public CT_row()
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
                        case "r":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r, reader);
                            break;
                        case "spans":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.spans, reader);
                            break;
                        case "s":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.s, reader);
                            break;
                        case "ht":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.ht, reader);
                            break;
                        case "hidden":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.hidden, reader);
                            break;
                        case "customHeight":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.customHeight, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
                }
                reader.MoveToElement();
            }
            // A row without r follows the row before it; CT_sheetData.defry holds the next one.
            CT_sheetData sheetData = this.parent as CT_sheetData;
            int rowNo = 0;
            if (XlsxBaseAttr.IsValid(this.r) == true && int.TryParse(this.r.value, out rowNo) == true)
            {
                this.ry = rowNo - 1;
            }
            else if (sheetData != null)
            {
                this.ry = sheetData.defry;
            }
            if (sheetData != null)
            {
                sheetData.defry = this.ry + 1;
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
                        case "c":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_c>(reader);
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            return true;
        }

        internal override int ChildCompare(XlsxBase item1, XlsxBase item2)
        {
            CT_c cell1 = (CT_c)item1;
            CT_c cell2 = (CT_c)item2;
            return cell1.rx - cell2.rx;
        }

        /// <summary>
        /// The cell in zero-based column sx; when it is absent, null unless create is set, in
        /// which case an empty cell is inserted in column order.
        /// </summary>
        internal CT_c SelectCell(int sx, bool create)
        {
            CT_c cell = new CT_c();
            cell.rx = sx;
            int index = this.BinarySearch(cell, SearchMode.FindOnly, null);
            if (index >= 0)
            {
                return (CT_c)this.mainNodeList[index];
            }
            else if (create == false)
            {
                return null;
            }
            cell.ry = this.ry;
            cell.internals = -1;
            cell.SetParent(this, "c");
            cell.r = new XlsxBaseAttr();
            cell.r.value = (new XlsxShared.Cells(cell.rx, cell.ry)).GetName();
            cell.LearnAttribute("r", null, cell.r, false, -1);
            this.SortedAddChild(cell, null);
            this.SetModify();
            return cell;
        }

        /// <summary>
        /// False when the row has no cell in column sx.
        /// </summary>
        internal bool RemoveCell(int sx)
        {
            CT_c cell = new CT_c();
            cell.rx = sx;
            int index = this.BinarySearch(cell, SearchMode.FindOnly, null);
            if (index < 0)
            {
                return false;
            }
            this.SetModify();
            return this.RemoveChild(index, 1);
        }
    }
}
