/*
 * Reads the sheets list, and builds or looks up sheet entries. Each sheet child is passed to
 * GET_ELEMNTDATA_MACRO_CHILD_ARRAY as a CT_sheet, and its parsed sheetId can raise maxSheetId.
 * CreateSheet makes a new CT_sheet with its attributes registered. SelectId maps a relationship Id
 * back to the sheet entry and its position in mainNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// The sheets of the workbook in tab order, each kept as an array child. maxSheetId is the
    /// highest sheetId read, which new sheets are numbered after.
    /// </summary>
    internal class CT_sheets : XlsxBase
    {
        /// <summary>
        /// Starts at 0, so a list with no readable sheetId keeps 0.
        /// </summary>
        internal int maxSheetId = 0;

        public CT_sheets()
            : base()
        {
        }

        public CT_sheets(XmlReader reader, XlsxBase parent)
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
                        case "sheet":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_sheet>(reader);
                            // Takes the sheet just read as the last child. With sheetIds 1, 4 and
                            // 2, maxSheetId ends at 4; a sheetId that failed to parse counts as 0,
                            // which never raises it.
                            CT_sheet ct_sheet = (CT_sheet)this.GetLastChild();
                            if (ct_sheet.internalSheetId > this.maxSheetId)
                            {
                                this.maxSheetId = ct_sheet.internalSheetId;
                            }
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
        /// A new sheet element with empty name, sheetId and r:id attributes, in that order, for
        /// the caller to fill.
        /// </summary>
        internal CT_sheet CreateSheet(bool addChild)
        {
            CT_sheet ct_sheet = new CT_sheet();
            ct_sheet.SetParent(this, "sheet");
            ct_sheet.name = new XlsxBaseAttr();
            ct_sheet.LearnAttribute("name", null, ct_sheet.name, false, -1);
            ct_sheet.sheetId = new XlsxBaseAttr();
            ct_sheet.LearnAttribute("sheetId", null, ct_sheet.sheetId, false, -1);
            ct_sheet.r_id = new XlsxBaseAttr();
            ct_sheet.LearnAttribute("r:id", null, ct_sheet.r_id, false, -1);
            // Without addChild, the sheet already names this list as its parent but is not in
            // mainNodeList, and the list is not marked modified, leaving the caller to place it.
            // maxSheetId is not changed in either case.
            if (addChild == true)
            {
                this.mainNodeList.Add(ct_sheet);
                this.SetModify();
            }
            return ct_sheet;
        }

        /// <summary>
        /// Ordinal, case-sensitive match on r:id; sheets without r_id are skipped. Returns the
        /// first match and its position, or null with sheetNo set to -1.
        /// </summary>
        internal CT_sheet SelectId(string rId, ref int sheetNo)
        {
            sheetNo = -1;
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                CT_sheet ct_sheet = (CT_sheet)this.mainNodeList[i];
                if (ct_sheet.r_id != null && string.CompareOrdinal(ct_sheet.r_id.value, rId) == 0)
                {
                    sheetNo = i;
                    return ct_sheet;
                }
            }
            return null;
        }
    }
}
