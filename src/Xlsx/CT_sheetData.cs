/*
 * Holds a worksheet's rows as a sorted list of CT_row children and serves lookups, edits and cell
 * writes for them. Rows are read from XML only when refAttrMode is set. SelectRow, CreateRow,
 * RemoveRow and GetRowHeight all binary-search with a throwaway probe row, relying on ChildCompare
 * to order rows by ry. WriteValue writes cells to the entry's XmlWriter in ascending row order and
 * records its last position in targetRow and targetCol. start and next form a cursor over the
 * stored cells through read_row_index and read_col_index, which GetLastPos drives.
 */
using System;
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    using JalvoRia.ExcelCreator.Xlsx;

    internal class CT_sheetData : XlsxBase
    {
        /// <summary>
        /// Divisor WriteValue uses to turn a row number into a block number; the entry constructor
        /// replaces this default.
        /// </summary>
        internal int writeBlock = (int)WriteMode.Normal;
        /// <summary>
        /// Cursor position for start and next: read_row_index indexes mainNodeList, and
        /// read_col_index indexes the current row's cells.
        /// </summary>
        internal int read_row_index = 0;
        internal int read_col_index = 0;
        /// <summary>
        /// targetRow and targetCol hold the last position WriteValue wrote and start at -1.
        /// targetIndex holds the highest block number reached so far.
        /// </summary>
        internal int targetRow = -1;
        internal int targetCol = -1;
        internal int targetIndex = -1;
        internal int ownSheetIndex = -1;
        internal int maxSharedIndex = 0;

        internal XlsxBookData xlsxBookData;
        internal XlsxSheetData xlsxSheetData;

        internal int defry;

        internal TemporaryFile[] searchStream;
        internal string temporaryPath;

        /// <summary>
        /// When false, GetElementData records only the attributes and does not read any rows.
        /// </summary>
        internal bool refAttrMode;

        public CT_sheetData()
            : base()
        {
        }

        public CT_sheetData(XmlsEntry entry, XlsxBase parent)
            : this()
        {
            // Reserves room for 1024 row children up front.
            this.mainNodeList.Capacity = 1024;
            this.SetParent(parent, null);
            this.searchStream = entry.searchStream;
            this.temporaryPath = entry.temporaryPath;
            // refAttrMode and writeBlock are copied before GetElementData, because parsing depends
            // on refAttrMode.
            this.refAttrMode = entry.refAttrMode;
            this.writeBlock = entry.writeBlock;
            
            this.GetElementData(entry.xlsxXml.reader);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.disposed == false)
            {
                if (disposing == true)
                {
                    // Every child, which means every row, is disposed before the base class
                    // disposes this node.
                    for (int i = 0, end = this.mainNodeList.Count;
                            i < end; ++i)
                    {
                        this.mainNodeList[i].Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }

        internal override bool GetElementData(System.Xml.XmlReader reader)
        {
            this.SetOriginalNodeName(reader);
            if (reader.HasAttributes == true)
            {
                for (int i = 0, end = reader.AttributeCount; i < end; ++i)
                {
                    reader.MoveToAttribute(i);
                    // No attribute of this element gets its own field; all of them are recorded as
                    // learned attributes.
                    this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            // Without refAttrMode, the rows under sheetData are not read here, and the reader is
            // left on the start element.
            if (this.refAttrMode == true)
            {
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
                            case "row":
                                // Row elements become CT_row children; the lookups below read them
                                // from mainNodeList and cast them to CT_row.
                                this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_row>(reader);
                                break;
                            default:
                                this.AppendDefaultNodeList(reader, null, -1, false);
                                break;
                        }
                    }
                }
            }
            return true;
        }
        internal override int ChildCompare(XlsxBase item1, XlsxBase item2)
        {
            // Orders rows by their zero-based ry. For example, rows with ry 3 and 7 compare as -4,
            // so row 3 sorts first.
            CT_row row1 = (CT_row)item1;
            CT_row row2 = (CT_row)item2;
            return row1.ry - row2.ry;
        }

        /// <summary>
        /// Searches for the row with a probe row that carries only ry. A negative index means the
        /// row is absent; in that case the method returns null, or creates the row when create is
        /// true.
        /// </summary>
        internal CT_row SelectRow(int sy, bool create)
        {
            CT_row row = new CT_row();
            row.ry = sy;
            int index = this.BinarySearch(row, SearchMode.FindOnly, null);
            row = null;
            if (index >= 0)
            {
                return (CT_row)this.mainNodeList[index];
            }
            else if (create == false)
            {
                return null;
            }
            return this.CreateRow(sy, null);
        }

        /// <summary>
        /// Builds a new row for zero-based index sy and inserts it in sorted position. When
        /// sourceRow is given, its contents are copied and each copied cell is moved to row sy with
        /// a rebuilt r name taken from Cells(rx, sy). This method requires the parent to be a
        /// CT_worksheet.
        /// </summary>
        internal CT_row CreateRow(int sy, CT_row sourceRow)
        {
            CT_row row = new CT_row();

            row.r = new XlsxBaseAttr();
            row.spans = new XlsxBaseAttr();
            bool sourceMode = (sourceRow != null) ? true : false;
            if (sourceMode == true)
            {
                row.Copy(sourceRow);
                foreach (CT_c c in row.mainNodeList)
                {
                    c.ry = sy;
                    if (c.r == null)
                    {
                        c.r = new XlsxBaseAttr();
                    }
                    c.r.value = (new XlsxShared.Cells(c.rx, c.ry)).GetName();
                }
            }

            row.SetParent(this, "row");
            row.ry = sy;
            // The r attribute is one-based while ry is zero-based, so sy 0 is written as "1".
            row.r.value = (row.ry + 1).ToString();
            row.LearnAttribute("r", null, row.r, sourceMode, -1);
            row.LearnAttribute("spans", null, row.spans, sourceMode, -1);
            // customHeight
            CT_worksheet ws = (CT_worksheet)this.parent;
            // When the sheet format declares customHeight "1", the new row takes the default row
            // height unless it already has a valid ht, and it is marked customHeight "1".
            if (ws.xlsxSheetData.worksheet.sheetFormatPr.customHeight != null
                && ws.xlsxSheetData.worksheet.sheetFormatPr.customHeight.value == "1")
            {
                if (XlsxBaseAttr.IsValid(row.ht) == false)
                {
                    row.ht = new XlsxBaseAttr();
                    row.ht.name = ws.xlsxSheetData.worksheet.sheetFormatPr.defaultRowHeight.name;
                    row.ht.value = ws.xlsxSheetData.worksheet.sheetFormatPr.defaultRowHeight.value;
                }
                row.customHeight = new XlsxBaseAttr();
                row.customHeight.value = "1";
                row.LearnAttribute("ht", null, row.ht, sourceMode, -1);
                row.LearnAttribute("customHeight", null, row.customHeight, sourceMode, -1);
            }

            // Sorted insertion keeps mainNodeList ordered by ry, which every BinarySearch here
            // relies on.
            this.SortedAddChild(row,null);

            this.SetModify();

            return row;
        }

        /// <summary>
        /// Returns false without marking the sheet modified when no row has index sy.
        /// </summary>
        internal bool RemoveRow(int sy)
        {
            CT_row row = new CT_row();
            row.ry = sy;
            int index = this.BinarySearch(row, SearchMode.FindOnly, null);
            if (index < 0)
            {
                return false;
            }
            this.SetModify();
            return this.RemoveChild(index, 1);
        }

        internal bool RemoveCell(int sx, int sy)
        {
            // A missing row is not created here; removing from a row that is absent just returns
            // false.
            CT_row row = this.SelectRow(sy,false);
            if (row == null)
            {
                return false;
            }
            return row.RemoveCell(sx);            
        }

        /// <summary>
        /// Writes one cell through the entry's XmlWriter. Rows must arrive in ascending order, so
        /// an sy below targetRow returns false. Two branches exist: writeCellUnit writes the c
        /// element directly, while the other branch builds a CT_c and lets it write itself. Any
        /// exception thrown while writing returns false.
        /// </summary>
        internal bool WriteValue(int sx, int sy, XlsxCellValue cellValue)
        {
            if (this.targetRow > sy)
            {
                return false;
            }

            CT_worksheet ws = (CT_worksheet)this.parent;
            XlsxSheetData sheetData = ws.xlsxSheetData;

            if (sheetData.xmlsEntry.writeCellUnit == true)
            {
                // In unit mode, columns within a row must also ascend; a repeat or earlier column
                // in the same row is refused.
                if (this.targetRow == sy && this.targetCol >= sx)
                {
                    return false;
                }
                CT_row row = null;
                XlsxBaseAttr styleAttr = null;
                bool refAttrMode = false;
                if (ws != null && ws.xlsxBookData != null)
                {
                    refAttrMode = ws.xlsxBookData.refAttrMode;
                }

                // The writer is created on first use by writing the sheet header; if that fails,
                // nothing is written.
                if (sheetData.xmlsEntry.xlsxXml.writer == null)
                {
                    if (sheetData.SetHeaderElementData(sheetData.xmlsEntry) == false)
                    {
                        return false;
                    }
                }
                // On the first cell of a new row, the previous row element, if one is open, is
                // closed before the new row starts.
                if (this.targetRow < sy)
                {
                    if (sheetData.xmlsEntry.isWritingRow == true)
                    {
                        sheetData.xmlsEntry.xlsxXml.writer.WriteEndElement();
                    }
                    sheetData.xmlsEntry.isWritingRow = false;
                    try
                    {
                        sheetData.xmlsEntry.xlsxXml.writer.WriteStartElement("row", sheetData.xmlsEntry.xlsxXml.namespaceURI);
                        sheetData.xmlsEntry.isWritingRow = true;
                        sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("r", (sy + 1).ToString());
                        // With refAttrMode, a stored row that has a valid style carries its s
                        // attribute onto the written row, along with customFormat "1".
                        if (refAttrMode == true)
                        {
                            XlsxBaseAttr rowStyleAttr = null;
                            if (row == null)
                            {
                                row = this.SelectRow(sy, false);
                            }
                            if (row != null)
                            {
                                if (XlsxBaseAttr.IsValid(row.s) == true)
                                {
                                    rowStyleAttr = row.s;
                                    sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString(rowStyleAttr.name, rowStyleAttr.value);
                                    sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("customFormat", "1");
                                }
                            }
                        }
                        if (ws != null
                            && ws.xlsxSheetData.worksheet.sheetFormatPr.customHeight != null
                            && ws.xlsxSheetData.worksheet.sheetFormatPr.customHeight.value == "1")
                        {
                            string value = ws.xlsxSheetData.worksheet.sheetFormatPr.defaultRowHeight.value;
                            sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("ht", value);
                            sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("customHeight", "1");
                        }
                    }
                    catch
                    {
                        return false;
                    }

                    // Block number is sy divided by writeBlock. For example, with a writeBlock of
                    // 256, row 700 is block 2. targetIndex only ever increases.
                    int blkno = sy / this.writeBlock;
                    if (this.targetIndex < blkno)
                    {
                        this.targetIndex = blkno;
                    }
                }
                this.targetRow = sy;
                this.targetCol = sx;

                int xfno = cellValue.xfno;
                // When no style is given explicitly, the style comes from the stored cell's
                // internals if that cell has a valid s, then from the row's s, then from the
                // column. If the row's s fails to parse, xfno becomes 0, so the column is not
                // consulted.
                if (refAttrMode == true && xfno < 0)
                {
                    row = this.SelectRow(sy, false);
                    if (row != null)
                    {
                        CT_c cell = row.SelectCell(sx, false);
                        if (cell != null && XlsxBaseAttr.IsValid(cell.s) == true)
                        {
                            xfno = cell.internals;
                        }
                    }
                    if (xfno < 0 && row != null && XlsxBaseAttr.IsValid(row.s) == true)
                    {
                        int.TryParse(row.s.value, out xfno);
                    }
                    if (xfno < 0 && ws != null && sheetData != null)
                    {
                        xfno = sheetData.GetColXfNo(sx);
                    }
                }
                if (xfno >= 0)
                {
                    styleAttr = new XlsxBaseAttr();
                    styleAttr.name = "s";
                    styleAttr.value = xfno.ToString();
                }

                try
                {
                    string nodeValue = "";
                    bool preMode = false;
                    sheetData.xmlsEntry.xlsxXml.writer.WriteStartElement("c", sheetData.xmlsEntry.xlsxXml.namespaceURI);
                    sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("r", (new XlsxShared.Cells(sx, sy)).GetName());
                    if (styleAttr != null)
                    {
                        sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString(styleAttr.name, styleAttr.value);
                    }

                    switch (cellValue.valueType)
                    {
                        case XlsxCellValueType.Long:
                            nodeValue = cellValue.lVal.ToString();
                            break;
                        case XlsxCellValueType.Int64:
                            nodeValue = cellValue.i64Val.ToString();
                            break;
                        case XlsxCellValueType.Double:
                            nodeValue = cellValue.dblVal.ToString();
                            break;
                        case XlsxCellValueType.String:
                            sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("t", "str");
                            // Leading or trailing tab, space or line feed makes the value be
                            // written with xml:space="preserve", so that whitespace is kept when
                            // the file is read back.
                            nodeValue = XlsxShared.GetControlString(cellValue.s);
                            if (string.IsNullOrEmpty(nodeValue) == false)
                            {
                                int[] whiteSpace = { 9, 32, 10 };
                                foreach (int ws1 in whiteSpace)
                                {
                                    if (nodeValue[0] == ws1 || nodeValue[nodeValue.Length-1] == ws1)
                                    {
                                        preMode = true;
                                        break;
                                    }
                                }
                            }
                            break;
                        case XlsxCellValueType.DateString:
                            sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("t", "d");
                            nodeValue = cellValue.s;
                            break;
                    }

                    sheetData.xmlsEntry.xlsxXml.writer.WriteStartElement("v", sheetData.xmlsEntry.xlsxXml.namespaceURI);
                    if (preMode == true)
                    {
                        sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("xml","space",null,"preserve");
                    }
                    sheetData.xmlsEntry.xlsxXml.writer.WriteString(nodeValue);
                    sheetData.xmlsEntry.xlsxXml.writer.WriteEndElement();

                    sheetData.xmlsEntry.xlsxXml.writer.WriteEndElement();
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                CT_row row = null;
                XlsxBaseAttr styleAttr = null;
                bool refAttrMode = false;
                if (ws != null && ws.xlsxBookData != null)
                {
                    refAttrMode = ws.xlsxBookData.refAttrMode;
                }

                if (sheetData.xmlsEntry.xlsxXml.writer == null)
                {
                    if (sheetData.SetHeaderElementData(sheetData.xmlsEntry) == false)
                    {
                        return false;
                    }
                }
                // Same row switching as the unit branch, except that no row style is copied;
                // targetCol is updated only in the unit branch.
                if (this.targetRow < sy)
                {
                    if (sheetData.xmlsEntry.isWritingRow == true)
                    {
                        sheetData.xmlsEntry.xlsxXml.writer.WriteEndElement();
                    }
                    sheetData.xmlsEntry.isWritingRow = false;
                    try
                    {
                        sheetData.xmlsEntry.xlsxXml.writer.WriteStartElement("row", sheetData.xmlsEntry.xlsxXml.namespaceURI);
                        sheetData.xmlsEntry.isWritingRow = true;
                        sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("r", (sy + 1).ToString());
                        if (ws != null
                            && ws.xlsxSheetData.worksheet.sheetFormatPr.customHeight != null
                            && ws.xlsxSheetData.worksheet.sheetFormatPr.customHeight.value == "1")
                        {
                            string value = ws.xlsxSheetData.worksheet.sheetFormatPr.defaultRowHeight.value;
                            sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("ht", value);
                            sheetData.xmlsEntry.xlsxXml.writer.WriteAttributeString("customHeight", "1");
                        }
                    }
                    catch
                    {
                        return false;
                    }

                    int blkno = sy / this.writeBlock;
                    if (this.targetIndex < blkno)
                    {
                        this.targetIndex = blkno;
                    }
                }
                this.targetRow = sy;

                int xfno = cellValue.xfno;
                // Unlike the unit branch, a stored cell's internals is taken whenever the cell
                // exists, even if its s is not valid.
                if (refAttrMode == true && xfno < 0)
                {
                    row = this.SelectRow(sy, false);
                    if (row != null)
                    {
                        CT_c cell = row.SelectCell(sx, false);
                        if (cell != null)
                        {
                            xfno = cell.internals;
                        }
                    }
                    if (xfno < 0 && row != null && XlsxBaseAttr.IsValid(row.s) == true)
                    {
                        int.TryParse(row.s.value, out xfno);
                    }
                    if (xfno < 0 && ws != null && sheetData != null)
                    {
                        xfno = sheetData.GetColXfNo(sx);
                    }
                }
                if (xfno >= 0)
                {
                    styleAttr = new XlsxBaseAttr();
                    styleAttr.name = "s";
                    styleAttr.value = xfno.ToString();
                }

                try
                {
                    String nodeValue = "";
                    bool preMode = false;
                    // The cell is built in memory: r first, then s, then t as the value type
                    // requires it. SetDefaultElementData then writes it out.
                    CT_c cell = new CT_c();
                    cell.r = new XlsxBaseAttr();
                    cell.internals = 0;
                    cell.nodeName = "c";
                    cell.rx = sx;
                    cell.ry = sy;
                    cell.r.value = (new XlsxShared.Cells(cell.rx, cell.ry)).GetName();
                    cell.r.name = "r";
                    cell.attributeLinkList.AddLast(cell.r);
                    if (styleAttr != null)
                    {
                        cell.attributeLinkList.AddLast(styleAttr);
                    }
                    switch (cellValue.valueType)
                    {
                        case XlsxCellValueType.Long:
                            // Long and String values are held in vValue or vStr with vMode 1, not
                            // as a v child node.
                            cell.vMode = 1;
                            cell.vValue = cellValue.lVal;
                            break;
                        case XlsxCellValueType.Int64:
                            cell.v = cell.CreateValue(true);
                            cell.v.nodeValue = cellValue.i64Val.ToString();
                            break;
                        case XlsxCellValueType.Double:
                            cell.v = cell.CreateValue(true);
                            cell.v.nodeValue = cellValue.dblVal.ToString();
                            break;
                        case XlsxCellValueType.String:
                            if (cell.t == null)
                            {
                                cell.t = new XlsxBaseAttr();
                            }
                            cell.t.value = "str";
                            cell.t.name = "t";
                            cell.attributeLinkList.AddLast(cell.t);
                            cell.vMode = 1;
                            cell.vStr = cellValue.s;
                            break;
                        case XlsxCellValueType.FormulaV:
                            // Formula cells keep the formula text in f and get a cached v only
                            // when isNonValueTag is false. FormulaS takes that cached value from
                            // strVal and also sets t="str".
                            cell.f = cell.CreateFunc(true);
                            cell.f.nodeValue = cellValue.s;
                            cell.f.LoadCtrlString();
                            if (cellValue.isNonValueTag == false)
                            {
                                cell.v = cell.CreateValue(true);
                                cell.v.nodeValue = cellValue.dblVal.ToString();
                            }
                            break;
                        case XlsxCellValueType.FormulaS:
                            cell.f = cell.CreateFunc(true);
                            cell.f.nodeValue = cellValue.s;
                            cell.f.LoadCtrlString();
                            if (cellValue.isNonValueTag == false)
                            {
                                cell.v = cell.CreateValue(true);
                                cell.v.nodeValue = cellValue.strVal;
                            }
                            if (cell.t == null)
                            {
                                cell.t = new XlsxBaseAttr();
                            }
                            cell.t.value = "str";
                            cell.t.name = "t";
                            cell.attributeLinkList.AddLast(cell.t);
                            break;
                        case XlsxCellValueType.DateString:
                            if (cell.t == null)
                            {
                                cell.t = new XlsxBaseAttr();
                            }
                            cell.t.value = "d";
                            cell.t.name = "t";
                            cell.attributeLinkList.AddLast(cell.t);
                            cell.v = cell.CreateValue(true);
                            cell.v.nodeValue = cellValue.s;
                            break;
                    }
                    
                    cell.SetDefaultElementData(sheetData.xmlsEntry.xlsxXml, sheetData.xmlsEntry.xlsxXml.namespaceURI);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A pure lookup that never creates a row or a cell.
        /// </summary>
        internal CT_c SelectCell(int sx, int sy)
        {
            CT_row row = this.SelectRow(sy, false);
            if (row == null)
            {
                return null;
            }
            return row.SelectCell(sx,false);
        }

        /// <summary>
        /// Positions the cursor for next. FindOfStartPos picks the starting row for sy; if none
        /// exists, read_row_index is set to Int32.MaxValue so next returns false at once. The
        /// column start position applies only to that first row, and later rows begin at column 0.
        /// </summary>
        internal bool start(int sx, int sy)
        {
            CT_row row = new CT_row();
            row.ry = sy;

            int index1 = this.BinarySearch(row, SearchMode.FindOfStartPos, null);
            if (index1 < 0)
            {
                this.read_row_index = Int32.MaxValue;
                return false;
            }
            this.read_row_index = index1;

            CT_c cell = new CT_c();
            cell.rx = sx;
            row = (CT_row)this.mainNodeList[this.read_row_index];
            this.read_col_index = row.BinarySearch(cell, SearchMode.FindOfStartPos, null);
            if (this.read_col_index < 0)
            {
                // If no column matches, Int32.MaxValue makes next skip the rest of this row and
                // move straight to the following one.
                read_col_index = Int32.MaxValue;
            }

            return true;
        }

        /// <summary>
        /// Returns the cell at the cursor and advances it, wrapping to column 0 of the next row at
        /// each row's end. For example, rows holding 2 and 1 cells yield (row0,c0), (row0,c1),
        /// (row1,c0), then false. Once the cells run out it marks the node modified.
        /// </summary>
        internal bool next(ref int sx, ref int sy, ref CT_row row, ref CT_c cell)
        {
            int mainChildCount = this.GetMainChildCount();
            while (this.read_row_index < mainChildCount)
            {
                CT_row currentRow = (CT_row)this.mainNodeList[this.read_row_index];
                int rowChildCount = currentRow.GetMainChildCount();
                if (this.read_col_index < rowChildCount)
                {
                    CT_c currentCell = (CT_c)currentRow.mainNodeList[this.read_col_index];
                    sy = currentCell.ry;
                    sx = currentCell.rx;
                    row = currentRow;
                    cell = currentCell;
                    this.read_col_index++;
                    return true;
                }
                else
                {
                    this.read_col_index = 0;
                }
                this.read_row_index++;
            }
            this.SetModify();
            return false;
        }

        /// <summary>
        /// Walks every stored cell from the start. A cell counts if it has a value (nonzero vMode
        /// or a non-empty v), or counts regardless when dataOnly is false. sy becomes the row of
        /// the last counted cell. For example, with counted cells B1, D1 and A2, xOnly gives sx 3
        /// (the widest column) and otherwise gives sx 0 (the last cell's column). Returns false
        /// with both values at -1 when nothing counts.
        /// </summary>
        internal bool GetLastPos(ref int sx,ref int sy,bool dataOnly,bool xOnly)
        {
            int mostSx = -1;
            int mostSy = -1;
            bool result = this.start(0, 0);
            while (result == true)
            {
                CT_row row = null;
                CT_c cell = null;
                int tmpSx=0;
                int tmpSy=0;
                result = this.next(ref tmpSx, ref tmpSy, ref row, ref cell);
                if( result == false )
                {
                    break;
                }
                if (cell.vMode != 0 || (cell.v != null && String.IsNullOrEmpty(cell.v.nodeValue) == false))
                {
                    mostSy = tmpSy;
                    if (xOnly == true)
                    {
                        if (tmpSx > mostSx)
                        {
                            mostSx = tmpSx;
                        }
                    }
                    else
                    {
                        mostSx = tmpSx;
                    }
                }
                else if( dataOnly == false )
                {
                    mostSy = tmpSy;
                    if (xOnly == true)
                    {
                        if (tmpSx > mostSx)
                        {
                            mostSx = tmpSx;
                        }
                    }
                    else
                    {
                        mostSx = tmpSx;
                    }
                }
            }
            sx = mostSx;
            sy = mostSy;
            if (mostSy < 0)
            {
                return false;
            }
            return true;
        }

        internal bool GetLastWritePos(ref int sx, ref int sy)
        {
            // Reports the last WriteValue position; before any write targetRow is -1, so the
            // method returns false.
            sx = this.targetCol;
            sy = this.targetRow;
            if (sy < 0)
            {
                return false;
            }
            return true;
        }

        internal bool GetRowHeight(int sy, ref double rowHeight)
        {
            int index1 = -1;
            CT_row row = new CT_row();
            row.ry = sy;
            index1 = this.BinarySearch(row, SearchMode.FindOnly, null);
            row = null;
            if (index1 < 0)
            {
                return false;
            }
            row = (CT_row)this.mainNodeList[index1];
            // A row with a valid hidden attribute reports height 0. If ht fails to parse, TryParse
            // also yields 0, yet the method still returns true. Without either attribute,
            // rowHeight is left untouched and false is returned.
            if (XlsxBaseAttr.IsValid(row.hidden) == true)
            {
                rowHeight = 0.0;
                return true;
            }
            if (XlsxBaseAttr.IsValid(row.ht) == true)
            {
                double.TryParse(row.ht.value, out rowHeight);
                return true;
            }
            return false;
        }

        internal bool SetRowHeight(int sy, double rowHeight)
        {
            // Negative heights and rows outside 0 to MaxRow are rejected. A missing row is
            // created.
            if (rowHeight < 0.0)
            {
                return false;
            }
            if (sy < 0 || XlsxShared.MaxRow < sy)
            {
                return false;
            }
            CT_row row = this.SelectRow(sy, true);
            if (row == null)
            {
                return false;
            }
            // A nonzero height unhides the row; a height of 0 keeps any hidden attribute.
            if (rowHeight != 0.0 && row.hidden != null)
            {
                row.RemoveAttribute("hidden");
                row.hidden = null;
            }
            if (row.ht == null)
            {
                row.ht = new XlsxBaseAttr();
            }
            if (row.customHeight == null)
            {
                row.customHeight = new XlsxBaseAttr();
            }
            // The flags record whether ht and customHeight were valid before their values are set.
            // Only attributes that were not valid are registered with LearnAttribute: both when ht
            // was not valid, otherwise just customHeight if only that was missing.
            bool freeFlagHt = (XlsxBaseAttr.IsValid(row.ht) == false) ? true : false;
            row.ht.value = rowHeight.ToString();
            bool freeFlagCustomHeight = (XlsxBaseAttr.IsValid(row.customHeight) == false) ? true : false;
            row.customHeight.value = "1";
            if (freeFlagHt == true)
            {
                row.LearnAttribute("ht", null, row.ht, false, -1);
                row.LearnAttribute("customHeight", null, row.customHeight, false, -1);
            }
            else if (freeFlagCustomHeight == true)
            {
                row.LearnAttribute("customHeight", null, row.customHeight, false, -1);
            }
            return true;
        }

        internal int GetRowXfNo(int sy)
        {
            CT_row row = this.SelectRow(sy, false);
            // Returns -1 when the row is missing or has no valid s. An unparsable s yields 0.
            if( row == null || XlsxBaseAttr.IsValid(row.s) == false )
            {
                return -1;
            }
            int result = 0;
            int.TryParse(row.s.value, out result);
            return result;
        }

        internal void SetShapeId(int shapeId)
        {
            int controlNum = 0;
            // Rounds up to the next multiple of 1024 and adds 1. For example, shapeId 1025 gives
            // (1+1)*1024+1 = 2049, and shapeId 0 gives 1025. Control i then gets shapeIdBase + i.
            int shapeIdBase = (shapeId/1024 + 1) * 1024 + 1;

            CT_worksheet ws = (CT_worksheet)this.parent;
            // The controls come from the parent worksheet's alternateContent choice. Each entry's
            // customClass is cast to CT_AlternateContent.
            CT_controls controls = ws.alternateContent.choice.controls;
            controlNum = controls.childNodeList.Count;
            if (controlNum > 0)
            {
                for (int i = 0; i < controlNum; ++i)
                {
                    CT_AlternateContent control = (CT_AlternateContent)controls.childNodeList[i].customClass;
                    CT_control ctrl = control.choice.control;
                    ctrl.shapeId.value = (shapeIdBase + i).ToString();
                }
            }
        }

    }
}
