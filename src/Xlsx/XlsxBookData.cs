/*
 * Holds one xlsx package as a book. It reads the content types, workbook, app properties, theme,
 * styles, shared strings and worksheet relationships from an XlsxZip. It keeps the sheets in
 * workbook order plus a name-sorted copy for lookup, and writes modified parts back.
 * GetElementData must run first: it sets baseXlsxZip, which every entry search, append and copy
 * goes through, and it builds workbook, on which most other methods depend. CreateNewSheet adds a
 * worksheet part, relationship, content-type override and sheet record together, and
 * SetElementData later serializes workbook, sheets, styles, content types and workbook
 * relationships in that order. Keyword and insert-mode settings come from per-book or process-wide
 * static fields, depending on varNameMode.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using JalvoRia.ExcelCreator;
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// The base class sorts by ChildCompare, and its sorted insert and BinarySearch are applied to
    /// searchTable here, never to sheetDataList.
    /// </summary>
    internal class XlsxBookData : SortArray<XlsxSheetData>
    {
        /// <summary>
        /// Bit values for a variable mode. The non-zero ones are distinct single bits that can be
        /// combined with OR, and ALL is the value with no bit set.
        /// </summary>
        internal const int VAR_MODE_ALL = 0x00;
        internal const int VAR_MODE_INVALID_ANSER = 0x01;
        internal const int VAR_MODE_INVALID_TEXTBOX = 0x02;
        internal const int VAR_MODE_INVALID_CELLTEXT = 0x04;

        /// <summary>
        /// Raw package entries located by fixed paths in GetElementData; the CT_ and Xlsx fields
        /// below hold the parsed object trees built from some of them.
        /// </summary>
        internal XmlsEntry xmlContent_Types = null;
        internal XmlsEntry xmlRels = null;
        internal XmlsEntry xmlApp = null;
        internal XmlsEntry xmlCore = null;
        internal XmlsEntry xmlWorkbook = null;
        internal XmlsEntry xmlTheme = null;
        internal XmlsEntry xmlRelsWorkbook = null;
        internal XlsxStyles xlsxStyles = null;
        internal XlsxSharedStrings xlsxSharedStrings = null;
        internal XlsxCustom xlsxCustom = null;
        internal CT_Types contentTypes = null;
        internal CT_workbook workbook = null;
        internal CT_app app = null;
        internal CT_Relationships rootRelationships = null;

        /// <summary>
        /// Sheets in workbook order: position n matches the n-th child of the workbook's sheets
        /// element. GetElementData first fills it with empty placeholders, and worksheet
        /// relationships then attach entries to them.
        /// </summary>
        internal List<XlsxSheetData> sheetDataList = new List<XlsxSheetData>();
        /// <summary>
        /// Static, so one value is shared by every book in the process; it is read and written
        /// instead of keyword while varNameMode is Shared.
        /// </summary>
        private static String sharedKeyword = "**";
        /// <summary>
        /// Static like sharedKeyword, and used instead of insertMode while varNameMode is Shared.
        /// </summary>
        private static int sharedInsertMode = 0;
        internal bool imageFileNonDeleteMode = false;
        /// <summary>
        /// GetElementData sets bit 0x0100 when the workbook has a definedNames element.
        /// </summary>
        internal uint validEntryFlags = 0;  // entry の存在フラグ
        /// <summary>
        /// Set by GetElementData from Default extensions: jpeg 0x1, gif 0x2, png 0x4, wmf 0x8, emf
        /// 0x10, tiff 0x20 and bin 0x4000, plus 0x8000 when the bin Default carries the vbaProject
        /// content type.
        /// </summary>
        internal uint validContentTypeFlags = 0;  // Default の存在フラグ
        /// <summary>
        /// While null, GetThemeSchemeColor falls back to the built-in colours of ST_SchemeColorVal.
        /// </summary>
        internal int[] themeSchemeColorVal = null;
        internal int maxShapeId = 0;
        internal int maxVmlDataNo = 0;
        internal int maxDrawingId = 0;
        internal int maxVmlId = 0;
        /// <summary>
        /// -1 means not yet computed; GetNextTableIdNo scans the package once and from then on only
        /// increments this value.
        /// </summary>
        internal int tableId_max = -1;
        /// <summary>
        /// Set by GetElementData when workbook.xml carries a conformance attribute. It selects the
        /// Strict relationship namespace and the Strict templates.
        /// </summary>
        internal bool isStrict = false;
        internal bool isChangeName = false;
        /// <summary>
        /// GetElementData loads the shared strings part only while this is true.
        /// </summary>
        internal bool refAttrMode = false; 
        /// <summary>
        /// Per-book keyword and insert mode, used in Individual, Exclusive and any other mode
        /// except Shared.
        /// </summary>
        private String keyword = "**";
        private int insertMode = 0;

        /// <summary>
        /// Holds the same sheet objects as sheetDataList, kept sorted by case-insensitive name so
        /// that BinarySearch can find a sheet by name.
        /// </summary>
        internal List<XlsxSheetData> searchTable = new List<XlsxSheetData>();

        /// <summary>
        /// Four slots each. The constructor fills slots 0 and 3 and leaves slots 1 and 2 as empty
        /// strings.
        /// </summary>
        internal String[] themeMajorFontName = new String[4];
        internal String[] themeMinorFontName = new String[4];
        /// <summary>
        /// CreateNewSheet copies this onto each new sheet's entry.
        /// </summary>
        internal bool writeCellUnit = true;

        /// <summary>
        /// Keeps the enum's default value until SetVarNameMode is called. It decides whether the
        /// keyword and insert-mode accessors use the static fields or this book's own fields.
        /// </summary>
        private VarNameMode varNameMode;

        /// <summary>
        /// Every entry search, append, copy and removal in this class goes through this package;
        /// GetElementData sets it.
        /// </summary>
        internal XlsxZip baseXlsxZip = null;

        /// <summary>
        /// Sets only the default theme font names; the package parts stay null until GetElementData
        /// runs.
        /// </summary>
        public XlsxBookData()
            : base()
        {
            themeMajorFontName[0] = "Cambria";
            themeMajorFontName[1] = "";
            themeMajorFontName[2] = "";
            themeMajorFontName[3] = "ＭＳ Ｐゴシック";
            themeMinorFontName[0] = "Calibri";
            themeMinorFontName[1] = "";
            themeMinorFontName[2] = "";
            themeMinorFontName[3] = "ＭＳ Ｐゴシック";
        }

        /// <summary>
        /// Disposes each sheet, then the parsed workbook, styles, content types, shared strings and
        /// custom parts, and nulls those references. The disposed flag makes a second call do
        /// nothing, and with disposing false only that flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The count is read once, before the loop starts.
                    for (int i = sheetDataList.Count, j = 0; j < i; j++)
                    {
                        sheetDataList[j].Dispose();
                    }
                    sheetDataList.Clear();
                    sheetDataList = null;
                    searchTable.Clear();
                    searchTable = null;

                    if (this.workbook != null) { this.workbook.Dispose(); this.workbook = null; }
                    if (this.xlsxStyles != null) { this.xlsxStyles.Dispose(); this.xlsxStyles = null; }
                    if (this.contentTypes != null) { this.contentTypes.Dispose(); this.contentTypes = null; }
                    if (this.xlsxSharedStrings != null) { this.xlsxSharedStrings.Dispose(); this.xlsxSharedStrings = null; }
                    if (this.xlsxCustom != null) { this.xlsxCustom.Dispose(); this.xlsxCustom = null; }
                    this.themeSchemeColorVal = null;
                }
                disposed = true;
            }
        }
        private void Init()
        {
        }

        /// <summary>
        /// Uses the current maxSheetId, so CreateNewSheet calls it only after incrementing that
        /// value: with maxSheetId 4 the result is Sheet4.
        /// </summary>
        internal String CreateNewSheetName()
        {
            return string.Format("Sheet{0}", workbook.sheets.maxSheetId);
        }

        /// <summary>
        /// Points the sheet, its worksheet and its sheet data back to this book and to each other,
        /// so that they can reach book-level parts. The worksheet must already be parsed before
        /// this is called.
        /// </summary>
        internal void LinkOfSheetInfo(XlsxSheetData xlsxSheetData)
        {
            xlsxSheetData.xlsxBookData = this;
            xlsxSheetData.worksheet.xlsxBookData = this;
            xlsxSheetData.worksheet.xlsxSheetData = xlsxSheetData;
            // ownSheetIndex becomes the numeric sheetId attribute, which SelectSheetBySheetId
            // compares against; a non-numeric value leaves it at 0.
            int.TryParse(xlsxSheetData.sheet.sheetId.value, out xlsxSheetData.worksheet.ownSheetIndex);
            xlsxSheetData.worksheet.sheetData.xlsxBookData = this;
            xlsxSheetData.worksheet.sheetData.xlsxSheetData = xlsxSheetData;
        }

        /// <summary>
        /// Adds an empty worksheet at the end of the book and returns false only when the name is
        /// rejected. The name, part path, relationship, content-type override, sheet record and
        /// both sheet lists are all updated in one call.
        /// </summary>
        internal bool CreateNewSheet(String newSheetName, int insertPosition, String sourceSheetName)
        {
            int lastEdited = 0;

            // A non-null name must pass CheckSheetName and must not match an existing sheet.
            // ChildCompare ignores case, so "sheet1" clashes with "Sheet1". Both checks run before
            // any state changes, so a rejected call leaves the book untouched, while a null name
            // skips them and gets a generated name.
            if (newSheetName != null && XlsxShared.CheckSheetName(newSheetName) == 0)
            {
                return false;
            }
            if (newSheetName != null && SelectSheet(newSheetName) != null)
            {
                return false;
            }
            // Incremented first, so the part path, a generated name and sheetId all share one
            // number: 3 becomes 4, which gives /xl/worksheets/sheet4.xml and a relationship target
            // of worksheets/sheet4.xml, relative to xl/.
            workbook.sheets.maxSheetId++;
            String xlsxPath = string.Format("/xl/worksheets/sheet{0}.xml", workbook.sheets.maxSheetId);

            // リレーションシップ作成
            CT_Relationship relationship = workbook.workbookRelationships.CreateRelationship(
                "worksheet",
                xlsxPath.Substring(4),
                isStrict ? "http://purl.oclc.org/ooxml/officeDocument/relationships/" :
                "http://schemas.openxmlformats.org/officeDocument/2006/relationships/");

            XlsxSheetData xlsxSheetData = new XlsxSheetData();
            // Registers an Override for the part path, keeping its leading slash.
            contentTypes.CreateOverrideOfficedocument(xlsxPath, ".spreadsheetml.worksheet+xml");
            lastEdited = 0;
            // lastEdited comes from the fileVersion of workbook.xml; a missing or non-numeric
            // value leaves 0, which falls to the default template.
            CT_fileVersion ver = GetFileVersion();
            if (ver != null && ver.lastEdited.value != null)
            {
                int.TryParse(ver.lastEdited.value, out lastEdited);
            }
            String appVer = GetAppVersion();

            // Template choice: 7 picks one template, 6 splits on app major version "16" against
            // any other, and 5 and every other value each have a fixed template. For 7 and 6 a
            // conformance attribute selects the Strict (T) variant, while 5 and the default have
            // none. The entry name drops the leading slash, as in xl/worksheets/sheet4.xml.
            switch (lastEdited)
            {
                case 7:
                    if (XlsxBaseAttr.IsValid(workbook.conformance))
                    {
                        xlsxSheetData.xmlsEntry = AppendEntry(xlsxPath.Substring(1), null, XlsxInitial.worksheet(xlsxVersion.Xlsx2019T));
                    }
                    else
                    {
                        xlsxSheetData.xmlsEntry = AppendEntry(xlsxPath.Substring(1), null, XlsxInitial.worksheet(xlsxVersion.Xlsx2019));
                    }
                    break;
                case 6:
                    switch (appVer)
                    {
                        case "16":
                            if (XlsxBaseAttr.IsValid(workbook.conformance))
                            {
                                xlsxSheetData.xmlsEntry = AppendEntry(xlsxPath.Substring(1), null, XlsxInitial.worksheet(xlsxVersion.Xlsx2016T));
                            }
                            else
                            {
                                xlsxSheetData.xmlsEntry = AppendEntry(xlsxPath.Substring(1), null, XlsxInitial.worksheet(xlsxVersion.Xlsx2016));
                            }
                            break;
                        default:
                            if (XlsxBaseAttr.IsValid(workbook.conformance))
                            {
                                xlsxSheetData.xmlsEntry = AppendEntry(xlsxPath.Substring(1), null, XlsxInitial.worksheet(xlsxVersion.Xlsx2013T));
                            }
                            else
                            {
                                xlsxSheetData.xmlsEntry = AppendEntry(xlsxPath.Substring(1), null, XlsxInitial.worksheet(xlsxVersion.Xlsx2013));
                            }
                            break;
                    }
                    break;
                case 5:
                    xlsxSheetData.xmlsEntry = AppendEntry(xlsxPath.Substring(1), null, XlsxInitial.worksheet(xlsxVersion.Xlsx2010));
                    break;
                default:
                    xlsxSheetData.xmlsEntry = AppendEntry(xlsxPath.Substring(1), null, XlsxInitial.worksheet(xlsxVersion.Xlsx2007));
                    break;
            }
            // Copies the book's Strict flag onto the new entry's XML.
            xlsxSheetData.xmlsEntry.xlsxXml.isStrict = isStrict;

            // The sheet record refers to the new part through the relationship id, and sheetId
            // repeats maxSheetId as text.
            CT_sheet sheet = workbook.sheets.CreateSheet(false);
            xlsxSheetData.sheet = sheet;
            xlsxSheetData.myOwnRelationship = relationship;
            sheet.r_id.value = relationship.Id.value;
            sheet.internalSheetId = workbook.sheets.maxSheetId;
            sheet.sheetId.value = sheet.internalSheetId.ToString();
            sheet.name.value = newSheetName;
            // A null or empty name falls back to a generated SheetN.
            if (string.IsNullOrEmpty(sheet.name.value)) sheet.name.value = CreateNewSheetName();

            // Parses the template into worksheet objects, marks the worksheet modified so that it
            // is written out, and links it to the book.
            if (xlsxSheetData.xmlsEntry != null)
            {
                xlsxSheetData.xmlsEntry.writeCellUnit = this.writeCellUnit;
                xlsxSheetData.GetElementData(xlsxSheetData.xmlsEntry);
                xlsxSheetData.worksheet.SetModify();
                LinkOfSheetInfo(xlsxSheetData);
            }
            // name must be set before SortedAddChild, because searchTable is ordered by it.
            xlsxSheetData.name = xlsxSheetData.sheet.name.value;
            SortedAddChild(xlsxSheetData, searchTable);
            // The sheet is appended to both sheetDataList and the workbook's sheets list, so their
            // positions stay aligned.
            sheetDataList.Add(xlsxSheetData);
            workbook.sheets.mainNodeList.Add(sheet);
            workbook.sheets.SetModify();
            return true;
        }

        /// <summary>
        /// Loads with clearVarnameFlg set to true.
        /// </summary>
        internal bool GetElementData(XlsxZip xlsxZip)
        {
            return this.GetElementData(xlsxZip, true);
        }
        /// <summary>
        /// Builds the book from a package: it locates the fixed parts, parses content types, app
        /// properties, workbook and relationships, creates sheet placeholders, adds a theme when
        /// none exists, and attaches worksheet entries. It returns false when a required part or
        /// the workbook relationships are missing, or when a worksheet relationship maps to no
        /// sheet position.
        /// </summary>
        internal bool GetElementData(XlsxZip xlsxZip, bool clearVarnameFlg)
        {
            // [Content_Types].xml, _rels/.rels and xl/workbook.xml are required, and a missing one
            // returns false before baseXlsxZip is set. app.xml and the theme are optional.
            xmlContent_Types = xlsxZip.Search(null, "[Content_Types].xml");
            if (xmlContent_Types == null) return false;

            xmlRels = xlsxZip.Search(null, "_rels/.rels");
            if (xmlRels == null) return false;

            xmlApp = xlsxZip.Search(null, "docProps/app.xml");
            xmlWorkbook = xlsxZip.Search(null, "xl/workbook.xml");
            if (xmlWorkbook == null) return false;

            xmlTheme = xlsxZip.Search(null, "xl/theme/theme1.xml");

            // styles.xml is found by its path, as workbook.xml is: the relationship types of a new
            // Strict book mix both namespaces.
            XmlsEntry xmlStyles = xlsxZip.Search(null, "xl/styles.xml");
            // Without a styles part xlsxStyles stays null, and the style getters then return null
            // or -1.
            if (xmlStyles != null) this.xlsxStyles = new XlsxStyles(xmlStyles);

            // Must be set before LoadRelationships, which searches the package through it.
            this.baseXlsxZip = xlsxZip;

            int childCound = 0;
            int childIndex;
            XlsxBase child;
            CT_Default defaultEntry;

            if (xmlContent_Types != null)
            {
                contentTypes = new CT_Types(xmlContent_Types.xlsxXml.reader, null);
                // A content-types part with no Default or Override children gets the rels and xml
                // defaults plus overrides for the core, app, workbook and theme parts.
                if (contentTypes.GetMainChildCount() == 0)
                {
                    // Content_Types.xmlにDefaultやOverrideが存在しない時はサンプルファイルから追加する
                    contentTypes.CreateDefault("rels", "application/vnd.openxmlformats-package.relationships+xml", false);
                    contentTypes.CreateDefault("xml", "application/xml", false);
                    contentTypes.CreateOverride("/docProps/core.xml", "application/vnd.openxmlformats-package.core-properties+xml");
                    contentTypes.CreateOverrideOfficedocument("/docProps/app.xml", ".extended-properties+xml");
                    contentTypes.CreateOverrideOfficedocument("/xl/workbook.xml", ".spreadsheetml.sheet.main+xml");
                    contentTypes.CreateOverrideOfficedocument("/xl/theme/theme1.xml", ".theme+xml");
                }
                // Records which Default extensions exist in validContentTypeFlags. The extension
                // match is case-sensitive, so "PNG" sets no bit.
                childCound = contentTypes.childNodeList.Count;
                for (childIndex = 0; childIndex < childCound; childIndex++)
                {
                    child = contentTypes.childNodeList[childIndex];
                    defaultEntry = (CT_Default)child.customClass;
                    if (XlsxBaseAttr.IsValid(defaultEntry.extension))
                    {
                        switch (defaultEntry.extension.value)
                        {
                            case "jpeg":
                                this.validContentTypeFlags |= 0x0001u;
                                continue;
                            case "emf":
                                this.validContentTypeFlags |= 0x0010u;
                                continue;
                            case "gif":
                                this.validContentTypeFlags |= 0x0002u;
                                continue;
                            case "wmf":
                                this.validContentTypeFlags |= 0x0008u;
                                continue;
                            case "tiff":
                                this.validContentTypeFlags |= 0x0020u;
                                continue;
                            case "png":
                                this.validContentTypeFlags |= 0x0004u;
                                continue;
                            case "bin":
                                this.validContentTypeFlags |= 0x4000u;
                                // 0x8000 is added only when the bin Default's content type matches
                                // the vbaProject type exactly.
                                if (string.Compare(defaultEntry.contentType.value, "application/vnd.ms-office.vbaProject") == 0)
                                {
                                    this.validContentTypeFlags |= 0x8000u;

                                }
                                continue;
                        }
                    }
                }
            }

            if (xmlApp != null)
            {
                this.app = new CT_app(xmlApp.xlsxXml.reader, null);
            }

            // workbook.xml is parsed before the theme check, because isStrict is set here and
            // picks the Strict theme template below.
            this.workbook = new CT_workbook(xmlWorkbook.xlsxXml.reader, null);
            if (XlsxBaseAttr.IsValid(workbook.conformance))
            {
                isStrict = true;
            }
            this.workbook.xlsxBookData = this;
            childCound = this.workbook.sheets.GetMainChildCount();
            if (workbook.definedNames != null)
            {
                validEntryFlags |= 0x0100u;
            }
            // Creates one empty placeholder for each child of sheets, so that sheet position n can
            // be filled from its relationship below in any relationship order.
            for (int sheetNo = 0; sheetNo < childCound; sheetNo++)
            {
                XlsxSheetData xlsxSheetData = new XlsxSheetData();
                this.sheetDataList.Add(xlsxSheetData);
            }
            // A package without theme1.xml gets one appended from a template chosen by the same
            // lastEdited and app-version rules as CreateNewSheet. Here the Strict choice uses
            // isStrict.
            if (xmlTheme == null)
            {
                int lastEdited = 0;
                CT_fileVersion ver = GetFileVersion();
                if (ver != null && ver.lastEdited.value != null)
                {
                    int.TryParse(ver.lastEdited.value, out lastEdited);
                }
                String appVer = GetAppVersion();

                switch (lastEdited)
                {
                    case 7:
                        if (isStrict)
                        {
                            xmlTheme = xlsxZip.AppendXmlsEntry("xl/theme/theme1.xml", null, XlsxInitial.theme(xlsxVersion.Xlsx2019T), true);
                        }
                        else
                        {
                            xmlTheme = xlsxZip.AppendXmlsEntry("xl/theme/theme1.xml", null, XlsxInitial.theme(xlsxVersion.Xlsx2019), true);
                        }
                        break;
                    case 6:
                        switch (appVer)
                        {
                            case "16":
                                if (isStrict)
                                {
                                    xmlTheme = xlsxZip.AppendXmlsEntry("xl/theme/theme1.xml", null, XlsxInitial.theme(xlsxVersion.Xlsx2016T), true);
                                }
                                else
                                {
                                    xmlTheme = xlsxZip.AppendXmlsEntry("xl/theme/theme1.xml", null, XlsxInitial.theme(xlsxVersion.Xlsx2016), true);
                                }
                                break;
                            default:
                                if (isStrict)
                                {
                                    xmlTheme = xlsxZip.AppendXmlsEntry("xl/theme/theme1.xml", null, XlsxInitial.theme(xlsxVersion.Xlsx2013T), true);
                                }
                                else
                                {
                                    xmlTheme = xlsxZip.AppendXmlsEntry("xl/theme/theme1.xml", null, XlsxInitial.theme(xlsxVersion.Xlsx2013), true);
                                }
                                break;
                        }
                        break;
                    case 5:
                        xmlTheme = xlsxZip.AppendXmlsEntry("xl/theme/theme1.xml", null, XlsxInitial.theme(xlsxVersion.Xlsx2010), true);
                        break;
                    default:
                        xmlTheme = xlsxZip.AppendXmlsEntry("xl/theme/theme1.xml", null, XlsxInitial.theme(xlsxVersion.Xlsx2007), true);
                        break;
                }
            }

            // Without xl/_rels/workbook.xml.rels the load fails.
            if (!LoadRelationships()) return false;

            // Only relationship types that start with the book's namespace prefix are handled. The
            // prefix match ignores case, and the remaining suffix names the part kind. A Type no
            // longer than the prefix is skipped, so the suffix is never empty.
            int relativeBasePathLength = isStrict ?
                "http://purl.oclc.org/ooxml/officeDocument/relationships/".Length :
                "http://schemas.openxmlformats.org/officeDocument/2006/relationships/".Length;
            childCound = this.workbook.workbookRelationships.GetMainChildCount();
            XmlsEntry xmlsEntry = null;
            for (int relNo = 0; relNo < childCound; relNo++)
            {
                CT_Relationship relatioship =
                    (CT_Relationship)this.workbook.workbookRelationships.mainNodeList[relNo];
                if (relatioship.Type.value.Length < relativeBasePathLength + 1) continue;
                if (string.Compare(relatioship.Type.value,
                    0,
                    isStrict ? "http://purl.oclc.org/ooxml/officeDocument/relationships/" :
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/",
                    0,
                    relativeBasePathLength,
                    true) != 0) continue;
                string relativePath = relatioship.Type.value.Substring(relativeBasePathLength);
                // Shared strings load only when refAttrMode is true. The parsed table is marked
                // valid and modified and is tied to its entry and relationship.
                if (string.Compare(relativePath, "sharedStrings") == 0)
                {
                    if (refAttrMode == true)
                    {
                        xmlsEntry = xlsxZip.Search("xl/", relatioship.Target.value);
                        if (xmlsEntry != null)
                        {
                            if (xmlsEntry.xlsxXml.reader != null)
                            {
                                this.xlsxSharedStrings = new XlsxSharedStrings(xmlsEntry.xlsxXml.reader);
                                xlsxSharedStrings.sst.sst.isValid = true;
                                xlsxSharedStrings.sst.modify = true;
                                xlsxSharedStrings.xmlsEntry = xmlsEntry;
                                xlsxSharedStrings.myOwnRelationship = relatioship;
                                xmlsEntry.xlsxXml.isStrict = isStrict;
                            }
                        }
                    }
                }
                else if (string.Compare(relativePath, "worksheet") == 0)
                {
                    // Targets are resolved under xl/. SelectId finds the sheets child whose r:id
                    // equals the relationship Id and reports its position, and a position outside
                    // sheetDataList fails the whole load. When the target entry is missing, the
                    // relationship is skipped and the placeholder keeps no entry.
                    xmlsEntry = xlsxZip.Search("xl/", relatioship.Target.value);
                    if (xmlsEntry != null)
                    {
                        int sheetNo = -1;
                        CT_sheet ct_Sheet = workbook.sheets.SelectId(relatioship.Id.value, ref sheetNo);
                        if (sheetNo < 0 || sheetNo >= sheetDataList.Count) return false;
                        XlsxSheetData xlsxSheetData = sheetDataList[sheetNo];
                        xlsxSheetData.sheet = ct_Sheet;
                        xlsxSheetData.xmlsEntry = xmlsEntry;
                        xlsxSheetData.myOwnRelationship = relatioship;
                        xmlsEntry.xlsxXml.isStrict = isStrict;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the parsed trees back into their entries and stops at the first failure, so later
        /// parts stay unwritten. It returns false when workbook.xml was never located.
        /// </summary>
        internal bool SetElementData()
        {
            if (xmlWorkbook == null) return false;
            // workbook.xml is written, and the sheets walked, only when the workbook has a sheets
            // element.
            if (this.workbook.sheets != null)
            {
                if (!workbook.SetElementData(xmlWorkbook, xmlWorkbook.xlsxXml, xmlWorkbook.xlsxXml.namespaceURI)) return false;
            }
            if (this.workbook.sheets != null)
            {
                int sheetCount = sheetDataList.Count;
                for (int sheetNo = 0; sheetNo < sheetCount; sheetNo++)
                {
                    XlsxSheetData sheetData = sheetDataList[sheetNo];
                    // Sheets without a parsed worksheet or an entry are skipped. An entry in
                    // direct-writing mode gets only its closing part from SetFooterElementData,
                    // and every other entry is serialized in full.
                    if (sheetData != null && sheetData.worksheet != null && sheetData.xmlsEntry != null)
                    {
                        if (sheetData.xmlsEntry.isWritingDirect)
                        {
                            if (!sheetData.SetFooterElementData(sheetData.xmlsEntry)) return false;
                        }
                        else
                        {
                            if (!sheetData.SetElementData(sheetData.xmlsEntry)) return false;
                        }
                    }
                }
            }
            if (this.xlsxStyles != null)
            {
                if (!xlsxStyles.SetElementData(xlsxStyles.xmlsEntry, xlsxStyles.xmlsEntry.xlsxXml, xlsxStyles.xmlsEntry.xlsxXml.namespaceURI)) return false;
            }
            // Content types and workbook relationships are rewritten only when they are marked
            // modified.
            if (this.contentTypes != null)
            {
                if (contentTypes.modify)
                {
                    if (!this.contentTypes.SetElementData(this.xmlContent_Types, this.xmlContent_Types.xlsxXml, this.xmlContent_Types.xlsxXml.namespaceURI)) return false;
                }
            }
            if (workbook.workbookRelationships != null)
            {
                if (workbook.workbookRelationships.modify)
                {
                    if (!workbook.workbookRelationships.SetElementData(xmlRelsWorkbook, xmlRelsWorkbook.xlsxXml, xmlRelsWorkbook.xlsxXml.namespaceURI)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Needs baseXlsxZip and workbook to be set. It returns false when the workbook
        /// relationships file is absent, leaving workbookRelationships unchanged.
        /// </summary>
        internal bool LoadRelationships()
        {
            this.xmlRelsWorkbook = SearchEntry(null, "xl/_rels/workbook.xml.rels");
            if (this.xmlRelsWorkbook == null) return false;
            this.workbook.workbookRelationships = new CT_Relationships(this.xmlRelsWorkbook.xlsxXml.reader,null);
            return true;
        }

        /// <summary>
        /// Maps the scheme name to an index. It reads the theme's colour table when one is loaded,
        /// and otherwise the built-in colour for that index.
        /// </summary>
        internal int GetThemeSchemeColor(String schemeColorName)
        {
            int schemeNo = ST_SchemeColorVal.GetIndex(schemeColorName);
            if (themeSchemeColorVal == null)
            {
                return ST_SchemeColorVal.GetColorFromIndex(schemeNo);
            }
            return themeSchemeColorVal[schemeNo];
        }

        /// <summary>
        /// Removes the single content-types Override whose part name equals name and marks content
        /// types modified. It returns false for a null name or when no Override matches.
        /// </summary>
        internal bool RemoveOverride(string name)
        {
            if (name == null) return false;

            int childNo = -1;
            CT_Override ct_Override = contentTypes.SearchOverrideName(name, ref childNo);
            if (ct_Override == null) return false;
            contentTypes.RemoveChild(childNo, 1);
            contentTypes.SetModify();
            return true;
        }

        /// <summary>
        /// Splits relationType into the book's namespace prefix and a kind suffix:
        /// ".../relationships/drawing" gives Drawing. Known kinds also OR a bit into flags: drawing
        /// 0x1, pivotTable 0x2, table 0x4, chart 0x8, comments 0x10, hyperlink 0x20, ctrlProp
        /// 0x200, vmlDrawing 0x400 and chartUserShapes 0x800. Another prefix or an unknown suffix
        /// returns Unknown and leaves flags unchanged.
        /// </summary>
        internal XlsxRelationType GetRelationType(string relationType, ref uint flags)
        {
            int relativeBasePathLength = isStrict ?
                "http://purl.oclc.org/ooxml/officeDocument/relationships/".Length :
                "http://schemas.openxmlformats.org/officeDocument/2006/relationships/".Length;
            // The prefix match ignores case, but the suffix switch below is case-sensitive. A
            // string shorter than the prefix fails this comparison, so Substring is reached only
            // when it is long enough.
            if (string.Compare(relationType,
                0,
                isStrict ? "http://purl.oclc.org/ooxml/officeDocument/relationships/" :
                "http://schemas.openxmlformats.org/officeDocument/2006/relationships/",
                0,
                relativeBasePathLength,
                true) != 0) 
            {
                return XlsxRelationType.Unknown;
            }
            string relativePath = relationType.Substring(relativeBasePathLength);

            switch (relativePath)
            {
                case "drawing":
                    flags |= 0x0001u;
                    return XlsxRelationType.Drawing;
                case "ctrlProp":
                    flags |= 0x0200u;
                    return XlsxRelationType.CtrlProp;
                case "vmlDrawing":
                    flags |= 0x0400u;
                    return XlsxRelationType.VmlDrawing;
                case "chart":
                    flags |= 0x0008u;
                    return XlsxRelationType.Chart;
                case "pivotTable":
                    flags |= 0x0002u;
                    return XlsxRelationType.PivotTable;
                case "comments":
                    flags |= 0x0010u;
                    return XlsxRelationType.Comments;
                case "table":
                    flags |= 0x0004u;
                    return XlsxRelationType.Table;
                case "hyperlink":
                    flags |= 0x0020u;
                    return XlsxRelationType.Hyperlink;
                case "chartUserShapes":
                    flags |= 0x0800u;
                    return XlsxRelationType.ChartUserShapes;
            }
            return XlsxRelationType.Unknown;
        }

        /// <summary>
        /// The entry wrappers below act on baseXlsxZip and need GetElementData to have set it
        /// first.
        /// </summary>
        internal XmlsEntry SearchEntry(string prefix, string name)
        {
            return this.baseXlsxZip.Search(prefix, name);
        }
        internal XmlsEntry AppendEntry(string name, byte[] data, uint size)
        {
            return this.baseXlsxZip.AppendBinaryEntry(name, data, size);
        }
        internal XmlsEntry AppendEntry(string name, string namespaceURI, string docData)
        {
            return this.baseXlsxZip.AppendXmlsEntry(name, namespaceURI, docData, true);
        }
        internal XmlsEntry CopyEntry(string name, XmlsEntry sourceEntry)
        {
            return this.baseXlsxZip.CopyEntry(name, sourceEntry);
        }

        /// <summary>
        /// Returns null for a position out of range and for a placeholder whose worksheet has not
        /// been parsed.
        /// </summary>
        internal XlsxSheetData SelectSheet(int sheetNo)
        {
            if (sheetNo < 0 || sheetNo >= sheetDataList.Count) return null;
            if (sheetDataList[sheetNo].worksheet == null) return null;
            return sheetDataList[sheetNo];
        }

        /// <summary>
        /// Finds a sheet by name in searchTable, ignoring case through ChildCompare. Before the
        /// search, each doubled apostrophe is collapsed to one, as in quoted sheet references: A''B
        /// becomes A'B.
        /// </summary>
        internal XlsxSheetData SelectSheet(String sheetName)
        {
            XlsxSheetData searchKey = new XlsxSheetData();
            searchKey.name = sheetName;
            if (sheetName.Contains("'"))
            {
                char[] sBuf = new char[sheetName.Length];
                for (int I = 0, J = 0; I < sheetName.Length; I++)
                {
                    sBuf[J++] = sheetName[I];
                    // Skips the second apostrophe of a pair; a lone apostrophe is kept as it is.
                    if (sheetName[I] == '\'' && I + 1 < sheetName.Length && sheetName[I + 1] == '\'') I++;
                }
                // sBuf keeps the input length; the unused tail of '\0' characters is cut off.
                searchKey.name = new String(sBuf).TrimEnd('\0');
            }

            // A non-negative result is the position of the match in searchTable.
            int sheetNo = BinarySearch(searchKey, SearchMode.FindOnly, searchTable);
            if (sheetNo >= 0) return searchTable[sheetNo];
            return null;
        }

        /// <summary>
        /// Linear scan against ownSheetIndex, which LinkOfSheetInfo parses from the sheetId
        /// attribute. It finds a sheet by its sheetId, not by its position, and skips sheets
        /// without a worksheet.
        /// </summary>
        internal XlsxSheetData SelectSheetBySheetId(int sheetId)
        {
            for (int childCount = sheetDataList.Count, loop = 0; loop < childCount; loop++)
            {
                if (sheetDataList[loop].worksheet != null && sheetDataList[loop].worksheet.ownSheetIndex == sheetId)
                {
                    return sheetDataList[loop];
                }
            }
            return null;
        }


        /// <summary>
        /// Returns a table id one higher than any seen. The first call parses every entry whose
        /// name starts with xl/tables/table, ignoring case, and keeps the largest id, so tables
        /// with ids 1 and 3 give 4 and the next call gives 5. Later calls only increment the cached
        /// maximum. An unparsable id counts as 0, and a book with no tables gets 1.
        /// </summary>
        internal int GetNextTableIdNo()
        {
            int childCount;
            int ichild;
            XmlsEntry xmlsEntry;
            if (tableId_max >= 0) return (tableId_max = tableId_max + 1);
            string path = "xl/tables/table";
            int pathLength = path.Length;

            childCount = baseXlsxZip.xmlsEntry.Count;
            for (ichild = 0; ichild < childCount; ichild++)
            {
                xmlsEntry = baseXlsxZip.xmlsEntry[ichild];
                if (string.Compare(path, 0, xmlsEntry.fullName, 0, pathLength, true) == 0)
                {
                    XmlReaderSettings xrs = new XmlReaderSettings();
                    xrs.IgnoreComments = true;
                    xrs.IgnoreProcessingInstructions = true;
                    xrs.IgnoreWhitespace = true;

                    // Each matching entry gets a fresh reader over its raw bytes that ignores
                    // comments, processing instructions and whitespace, before the table element
                    // is parsed.
                    xmlsEntry.xlsxXml.reader =  XmlReader.Create(new System.IO.MemoryStream(xmlsEntry.fileData), xrs);
                    xmlsEntry.xlsxXml.Attach();
                    xmlsEntry.xlsxXml.namespaceURI = xmlsEntry.xlsxXml.reader.NamespaceURI;

                    CT_table ct_table = new CT_table(xmlsEntry.xlsxXml.reader, null);

                    int table_id = 0;
                    int.TryParse(ct_table.id.value, out table_id);
                    ct_table = null;

                    if (tableId_max < table_id) tableId_max = table_id;
                }
            }
            if (tableId_max < 0) tableId_max = 0;
            return (tableId_max = tableId_max + 1);
        }

        /// <summary>
        /// Deletes every part reached through the relationships file of the part named by
        /// internalFileName, depth first, and then the relationships file itself. Each target loses
        /// its content-types Override, is recursed into, has its data dropped and is removed from
        /// the package. It returns false when no relationships file exists, which ends the
        /// recursion; the named part itself is not removed. internalFileName is re-pointed at each
        /// target in turn.
        /// </summary>
        internal bool DeleteRelation(InternalFileName internalFileName)
        {
            String relationPath = internalFileName.GetRelationsipsFileName();
            XmlsEntry rEntry = SearchEntry(null, relationPath);
            if (rEntry == null) return false;

            CT_Relationships relationships = new CT_Relationships(rEntry.xlsxXml.reader, null);
            int childCount = relationships.GetMainChildCount();
            for (int childNo = 0; childNo < childCount; childNo++)
            {
                CT_Relationship ct_relationship = (CT_Relationship)relationships.mainNodeList[childNo];
                internalFileName.ReNewFileName(ct_relationship.Target.value);
                XmlsEntry depentEntry = SearchEntry(null, internalFileName.fileName);
                if (depentEntry != null)
                {
                    RemoveOverride(depentEntry.fullName);
                    DeleteRelation(internalFileName);
                    depentEntry.fileData = null;
                    baseXlsxZip.Remove(depentEntry);
                }
                relationships.mainNodeList[childNo] = null;
            }
            relationships.mainNodeList.Clear();
            relationships = null;
            baseXlsxZip.Remove(rEntry);
            return true;
        }

        /// <summary>
        /// Counts placeholders too, so the result can exceed the number of sheets with a parsed
        /// worksheet.
        /// </summary>
        internal int GetSheetCount()
        { 
            return sheetDataList.Count;
        }

        /// <summary>
        /// Reads activeTab from the first workbookView. It returns -1 when there is no view, and 0
        /// when the attribute is absent or not numeric.
        /// </summary>
        internal int GetActiveSheet()
        {
            if (workbook.bookViews == null) return -1;
            if (workbook.bookViews.GetMainChildCount() < 1) return -1;
            CT_workbookView workbookView = (CT_workbookView)workbook.bookViews.GetFirstChild();
            if (workbookView.activeTab == null) return 0;
            int sheetNo = 0;
            int.TryParse(workbookView.activeTab.value, out sheetNo);
            return sheetNo;
        }
        /// <summary>
        /// Sets activeTab on the first workbookView to a position from 0 to the sheet count minus
        /// 1. It returns false without a view or for a position out of range, and returns true
        /// without change when the same value is already present.
        /// </summary>
        internal bool SetActiveSheet(int sheetNo)
        {
            if (workbook.bookViews == null) return false;
            if (workbook.bookViews.GetMainChildCount() < 1) return false;
            CT_workbookView workbookView = (CT_workbookView)workbook.bookViews.GetFirstChild();
            if (sheetNo < 0 || sheetNo >= this.GetSheetCount()) return false;
            if (!XlsxBaseAttr.IsValid(workbookView.activeTab)) workbookView.activeTab = new XlsxBaseAttr();
            int sheetNoOld = 0;
            int.TryParse(workbookView.activeTab.value, out sheetNoOld);
            // A missing value parses as 0, so the value-present check keeps position 0 from being
            // taken as already set.
            if (sheetNoOld == sheetNo && workbookView.activeTab.value != null) return true;
            workbookView.activeTab.value = sheetNo.ToString();
            // Records the attribute on the view, and SetModify then marks the view for writing.
            workbookView.LearnAttribute("activeTab", null, workbookView.activeTab, true,-1);
            workbookView.SetModify();
            return true;
        }

        /// <summary>
        /// Returns firstSheet from the first view, or 0 when there is no view or no value. A
        /// missing attribute object is created empty, which still yields 0.
        /// </summary>
        internal int GetFirstSheet()
        {
            if (workbook.bookViews == null) return 0;
            if (workbook.bookViews.GetMainChildCount() < 1) return 0;
            CT_workbookView workbookView = (CT_workbookView)workbook.bookViews.GetFirstChild();
            if (!XlsxBaseAttr.IsValid(workbookView.firstSheet)) workbookView.firstSheet = new XlsxBaseAttr();
            int sheetNo = 0;
            int.TryParse(workbookView.firstSheet.value, out sheetNo);
            return sheetNo;
        }

        /// <summary>
        /// Same rules as SetActiveSheet, applied to the firstSheet attribute.
        /// </summary>
        internal bool SetFirstSheet(int sheetNo)
        {
            if (workbook.bookViews == null) return false;
            if (workbook.bookViews.GetMainChildCount() < 1) return false;
            CT_workbookView workbookView = (CT_workbookView)workbook.bookViews.GetFirstChild();
            if (sheetNo < 0 || sheetNo >= this.GetSheetCount()) return false;
            int sheetNoOld = 0;
            int.TryParse(workbookView.firstSheet.value, out sheetNoOld);
            if (sheetNoOld == sheetNo && workbookView.firstSheet.value != null) return true;
            workbookView.firstSheet.value = sheetNo.ToString();
            workbookView.LearnAttribute("firstSheet", null, workbookView.firstSheet, true, -1);
            workbookView.SetModify();
            return true;
        }

        /// <summary>
        /// Changes fonts 0 and 1 of the styles part together. A size outside 0 to 409 or a missing
        /// font returns false. A non-null name replaces both names and drops both scheme elements.
        /// A positive size sets font 0 to that size and font 1 to (size + 1) / 2, so 11 gives 11
        /// and 6. Size 0 keeps the sizes, and with a null name as well nothing changes and the call
        /// returns false.
        /// </summary>
        internal bool SetDefaultFont(String fontName, double fontPoint)
        {
            CT_font font0 = GetFont(0);
            CT_font font1 = GetFont(1);
            if (fontPoint < 0 || fontPoint > 409)
            {
                return false;
            }
            if (font0 == null || font1 == null)
            {
                return false;
            }
            bool modify = false;
            if (fontName != null)
            {
                font0.name.val.value = fontName;
                font1.name.val.value = fontName;
                // fontKey is updated alongside the element values, so the two stay equal.
                font0.fontKey.name = font0.name.val.value;
                font1.fontKey.name = font1.name.val.value;
                font0.DeleteScheme();
                font1.DeleteScheme();
                modify = true;
                font0.SetModify();
            }
            if (fontPoint > 0)
            {
                font0.sz.val.value = fontPoint.ToString();
                font1.sz.val.value = ((fontPoint + 1) / 2).ToString();
                font0.fontKey.attr.sz = fontPoint;
                font1.fontKey.attr.sz = (fontPoint + 1) / 2;
                modify = true;
            }
            if (modify)
            {
                font0.SetModify();
            }
            if (!modify) return false;
            return true;
        }

        /// <summary>
        /// Null before workbook is parsed or when it has no fileVersion.
        /// </summary>
        internal CT_fileVersion GetFileVersion()
        {
            return workbook != null ? workbook.fileVersion : null;
        }
        /// <summary>
        /// Returns the major part of the AppVersion in app.xml: "16.0300" gives "16". It returns
        /// null without app.xml, and a value with no dot, or one that starts with a dot, is
        /// returned whole.
        /// </summary>
        internal string GetAppVersion()
        {
            if (app == null) return null;
            string ver = app.appVersion.nodeValue;
            int point = ver.IndexOf(".");
            if (point > 0)
            {
                ver = ver.Substring(0, point);
            }
            return ver;
        }
        /// <summary>
        /// These count getters return -1 when styles or the collection is missing, so -1 means
        /// absent rather than empty.
        /// </summary>
        internal int GetXfCount()
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.cellXfs != null)
            {
                return xlsxStyles.styleSheet.cellXfs.GetMainChildCount();
            }
            return -1;
        }
        internal int GetFontCount()
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.fonts != null)
            {
                return xlsxStyles.styleSheet.fonts.GetMainChildCount();
            }
            return -1;
        }
        internal int GetNumFmtCount()
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.numFmts != null)
            {
                return xlsxStyles.styleSheet.numFmts.GetMainChildCount();
            }
            return -1;
        }
        internal int GetDefinedNameCount()
        {
            if (workbook.definedNames != null)
            {
                return workbook.definedNames.GetMainChildCount();
            }
            return -1;
        }
        internal int GetPaletteCount()
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.colors != null && xlsxStyles.styleSheet.colors.indexedColors != null)
            {
                return xlsxStyles.styleSheet.colors.indexedColors.GetMainChildCount();
            }
            return -1;
        }
        /// <summary>
        /// These index getters return the child at that position, or null for a negative or
        /// too-large index or a missing collection.
        /// </summary>
        internal CT_xf GetXf(int xfno)
        {
            if (xfno >= 0 && xlsxStyles != null && xlsxStyles.styleSheet.cellXfs != null)
            {
                if (xfno < xlsxStyles.styleSheet.cellXfs.GetMainChildCount())
                {
                    return (CT_xf)xlsxStyles.styleSheet.cellXfs.mainNodeList[xfno];
                }
                return null;
            }
            return null;
        }
        internal CT_dxf Getdxf(int xfno)
        {
            if (xfno >= 0 && xlsxStyles != null && xlsxStyles.styleSheet.dxfs != null)
            {
                if (xfno < xlsxStyles.styleSheet.dxfs.GetMainChildCount())
                {
                    return (CT_dxf)xlsxStyles.styleSheet.dxfs.mainNodeList[xfno];
                }
                return null;
            }
            return null;
        }

        internal CT_border GetBorder(int borderId)
        {
            if (borderId >= 0 && xlsxStyles != null && xlsxStyles.styleSheet.borders != null)
            {
                if (borderId < xlsxStyles.styleSheet.borders.GetMainChildCount())
                {
                    return (CT_border)xlsxStyles.styleSheet.borders.mainNodeList[borderId];
                }
                return null;
            }
            return null;
        }
        internal CT_font GetFont(int fontId)
        {
            if (fontId >= 0 && xlsxStyles != null && xlsxStyles.styleSheet.fonts != null)
            {
                if (fontId < xlsxStyles.styleSheet.fonts.GetMainChildCount())
                {
                    return (CT_font)xlsxStyles.styleSheet.fonts.mainNodeList[fontId];
                }
                return null;
            }
            return null;
        }
        internal CT_fill GetFill(int fillId)
        {
            if (fillId >= 0 && xlsxStyles != null && xlsxStyles.styleSheet.fills != null)
            {
                if (fillId < xlsxStyles.styleSheet.fills.GetMainChildCount())
                {
                    return (CT_fill)xlsxStyles.styleSheet.fills.mainNodeList[fillId];
                }
                return null;
            }
            return null;
        }
        internal CT_cellStyle GetCellStyle(int cellStyleId)
        {
            if (cellStyleId >= 0 && xlsxStyles != null && xlsxStyles.styleSheet.cellStyles != null)
            {
                if (cellStyleId < xlsxStyles.styleSheet.cellStyles.GetMainChildCount())
                {
                    return (CT_cellStyle)xlsxStyles.styleSheet.cellStyles.mainNodeList[cellStyleId];
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Returns the larger of the parsed si count and the size of the internal string list,
        /// because GetSharedString serves indexes past the parsed elements from that list: 10
        /// parsed and 12 listed give 12. It returns 0 without shared strings.
        /// </summary>
        internal int GetSharedStringCount()
        {
            if (xlsxSharedStrings == null || xlsxSharedStrings.sst == null) return 0;
            int count = xlsxSharedStrings.sst.GetMainChildCount();
            int indexCount = xlsxSharedStrings.sst.sst.mainNodeList.Count;
            return (count >= indexCount) ? count : indexCount;
        }
        /// <summary>
        /// Indexes below the parsed si count read the si element. Higher ones read the internal
        /// table: straight from its list when list and dictionary sizes agree, and otherwise by
        /// searching the dictionary for an entry whose value equals the index.
        /// </summary>
        internal String GetSharedString(int index)
        {
            if (xlsxSharedStrings == null || xlsxSharedStrings.sst == null) return null;
            if (index < 0) return null;
            if (index >= xlsxSharedStrings.sst.GetMainChildCount())
            {
                if (index >= xlsxSharedStrings.sst.sst.sortedDictionary.Count)
                    return null;
                if (xlsxSharedStrings.sst.sst.mainNodeList.Count == xlsxSharedStrings.sst.sst.sortedDictionary.Count)
                {
                    return xlsxSharedStrings.sst.sst.mainNodeList[index].s;
                }
                foreach (KeyValuePair < XlsxStr ,int> pair in xlsxSharedStrings.sst.sst.sortedDictionary){
                    if (pair.Value == index){
                    return pair.Key.s;
                    }
                }
                return null;
            }
            CT_si ct_si = (CT_si)xlsxSharedStrings.sst.mainNodeList[index];
            // A positive vMode means the value is held in vValue rather than in child elements.
            if (ct_si.vMode > 0)
            {
                return ct_si.vValue;
            }
            // Plain-text si: its single t element is the whole string.
            if (ct_si.t != null)
            {
                return ct_si.t.nodeValue;
            }
            // リッチテキスト
            int childCount = ct_si.childNodeList.Count;
            // Rich text: joins the t of each run child, taking children named r or without a name.
            // An si with no children gives null, and runs without text give an empty string.
            if (childCount == 0) return null;
            StringBuilder stringBuilder = new StringBuilder();
            for (int childNo = 0; childNo < childCount; childNo++)
            {
                XlsxBase child =  ct_si.childNodeList[childNo];
                if (child == null || child.customClass == null) continue;
                if (child.customClass.nodeName == null || string.Compare(child.customClass.nodeName, "r") == 0)
                {
                    CT_r ct_r = (CT_r)child.customClass;
                    if (ct_r.t != null && ct_r.t.nodeValue != null)
                    {
                        stringBuilder.Append(ct_r.t.nodeValue);
                    }
                }
            }
            return stringBuilder.ToString();
        }

        internal CT_numFmt GetNumFmt(int index)
        {
            if (index >= 0 && xlsxStyles != null && xlsxStyles.styleSheet.numFmts != null)
            {
                if (index < xlsxStyles.styleSheet.numFmts.GetMainChildCount())
                {
                    return (CT_numFmt)xlsxStyles.styleSheet.numFmts.mainNodeList[index];
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Finds a custom number format by numFmtId, not by position. Zero or negative ids return
        /// null. Fewer than 10 formats are scanned linearly, and when none matches, or there are
        /// more, the keyed search is used.
        /// </summary>
        internal CT_numFmt GetNumFmtId(int numFmtId)
        {
            if (numFmtId <= 0 || xlsxStyles == null || xlsxStyles.styleSheet.numFmts == null)
                return null;

            int childCount = xlsxStyles.styleSheet.numFmts.GetMainChildCount();
            if (childCount < 10)
            {
                for (int childNo = 0; childNo < childCount; childNo++)
                {
                    CT_numFmt ct_numFmt = (CT_numFmt)xlsxStyles.styleSheet.numFmts.mainNodeList[childNo];
                    if (ct_numFmt.internalNumFmtId == numFmtId)
                        return ct_numFmt;
                }
            }
            NumFmtKey numFmtKey = new NumFmtKey();
            numFmtKey.numFmtId = numFmtId;
            int n = xlsxStyles.styleSheet.numFmts.SearchNumFmtNo(numFmtKey);
            if (n >= 0)
            {
                return (CT_numFmt)xlsxStyles.styleSheet.numFmts.mainNodeList[n];
            }
            return null;
        }
        /// <summary>
        /// Returns the defined name at that position, or null for an index out of range or when
        /// definedNames is absent.
        /// </summary>
        internal CT_definedName GetDefinedName(int index)
        {
            if (index >= 0 && workbook.definedNames != null)
            {
                if (index < workbook.definedNames.GetMainChildCount())
                {
                    return (CT_definedName)workbook.definedNames.mainNodeList[index];
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Splits at the last '!': "Sheet1!A1:B2" gives sheet Sheet1 and range A1:B2. The sheet
        /// name is matched case-insensitively in searchTable, and sheetNo is its position in that
        /// name-sorted table, not in workbook order. Without '!', sheetNo stays -1 and
        /// isInvalidSheetName stays false. The result is the parse of the range by A1toXYW.
        /// </summary>
        internal bool GetRefValue(string refString, XlsxRefValue refValue)
        {
            string sheetName = refString;
            int exclamationPos = refString.LastIndexOf('!');
            string refValueA1 = refString;
            refValue.isInvalidSheetName = false;
            refValue.sheetNo = -1;
            if (exclamationPos >= 0)
            {
                sheetName = refString.Substring(0, exclamationPos);
                refValueA1 = refString.Substring(exclamationPos + 1);
                XlsxSheetData sheet = new XlsxSheetData();
                sheet.name = sheetName;
                int sheetNo = BinarySearch(sheet, SearchMode.FindOnly, searchTable);
                if (sheetNo >= 0)
                {

                    refValue.isInvalidSheetName = false;
                    refValue.sheetNo = sheetNo;
                }
                else
                {
                    refValue.isInvalidSheetName = true;
                }

            }
            return XlsxShared.A1toXYW(refValueA1,
                ref refValue.sx, ref refValue.sy, ref refValue.ex, ref refValue.ey, ref refValue.sflg, ref refValue.eflg);
        }


        internal CT_rgbColor GetPalette(int index)
        {
            if (index >= 0 && xlsxStyles != null && xlsxStyles.styleSheet.colors != null && xlsxStyles.styleSheet.colors.indexedColors != null)
            {
                if (index < xlsxStyles.styleSheet.colors.indexedColors.GetMainChildCount())
                {
                    return (CT_rgbColor)xlsxStyles.styleSheet.colors.indexedColors.mainNodeList[index];
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Case-insensitive name order for searchTable, under which names that differ only in case
        /// compare equal.
        /// </summary>
        internal override int ChildCompare(XlsxSheetData item1, XlsxSheetData item2)
        {
            return string.Compare(item1.name, item2.name, true);
        }

        /// <summary>
        /// The Search methods delegate to the matching style collection and return -1 when styles
        /// or that collection is missing.
        /// </summary>
        internal int SearchXfNo(XFKey xfKey)
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.cellXfs != null)
            {
                return xlsxStyles.styleSheet.cellXfs.SearchXfNo(xfKey);
            }
            return -1;
        }
        internal int SearchCellStyleXfNo(XFKey xfKey)
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.cellStyleXfs != null)
            {
                return xlsxStyles.styleSheet.cellStyleXfs.SearchXfNo(xfKey);
            }
            return -1;
        }
        internal int SearchBorderNo(BorderKey borderKey)
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.borders != null)
            {
                return xlsxStyles.styleSheet.borders.SearchBorderNo(borderKey);
            }
            return -1;
        }
        internal int SearchFontNo(FontKey fontKey)
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.fonts != null)
            {
                return xlsxStyles.styleSheet.fonts.SearchFontNo(fontKey);
            }
            return -1;
        }
        internal int SearchCellStyleNo(CellStyleKey cellStyleKey)
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.cellStyles != null)
            {
                return xlsxStyles.styleSheet.cellStyles.SearchCellStyleNo(cellStyleKey);
            }
            return -1;
        }
        internal int SearchFillNo(FillKey fillKey)
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.fills != null)
            {
                return xlsxStyles.styleSheet.fills.SearchFillNo(fillKey);
            }
            return -1;
        }
        /// <summary>
        /// Unlike the other Search methods, this creates a missing numFmts collection first, so a
        /// loaded styles part always ends up with one.
        /// </summary>
        internal int SearchNumFmtNo(NumFmtKey numFmtKey)
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet != null)
            {
                if (xlsxStyles.styleSheet.numFmts == null)
                {
                    xlsxStyles.styleSheet.numFmts = xlsxStyles.styleSheet.CreateNumFmts();
                }
                return xlsxStyles.styleSheet.numFmts.SearchNumFmtNo(numFmtKey);
            }
            return -1;
        }
        /// <summary>
        /// Creates a definedNames element when absent and inserts it right after the sheets child.
        /// Without a sheets child it is assigned but not inserted into the child list. The search
        /// is then delegated.
        /// </summary>
        internal int SearchDefinedNameNo(DefinedNameKey definedNameKey)
        {
            if (workbook.definedNames == null)
            {
                workbook.definedNames = new CT_definedNames();
                workbook.definedNames.SetParent(workbook, "definedNames");
                for (int i = 0; i < workbook.childNodeList.Count; i++ )
                {
                    if (string.Compare(workbook.childNodeList[i].nodeName, "sheets") == 0)
                    {
                        workbook.childNodeList.Insert(i + 1, workbook.definedNames);
                        break;
                    }
                }
            }
            if (workbook.definedNames != null)
            {
                return workbook.definedNames.SearchDefinedNameNo(definedNameKey);
            }
            return -1;
        }
        internal int SearchTableStyleNo(String s)
        {
            if (xlsxStyles != null && xlsxStyles.styleSheet.tableStyles != null)
            {
                return xlsxStyles.styleSheet.tableStyles.SearchTableStyleNo(s);
            }
            return -1;
        }
        /// <summary>
        /// Sets fullCalcOnLoad to 1 on calcPr, creating the attribute when absent, and marks calcPr
        /// modified; it always returns true.
        /// </summary>
        internal bool FullCalcOnLoad()
        {
            if (!XlsxBaseAttr.IsValid(workbook.calcPr.fullCalcOnLoad))
            {
                workbook.calcPr.fullCalcOnLoad = new XlsxBaseAttr();
            }
            workbook.calcPr.LearnAttribute("fullCalcOnLoad", "1", workbook.calcPr.fullCalcOnLoad, true, -1);
            if (!workbook.calcPr.modify)
            {
                workbook.calcPr.SetModify();
            }
            return true;
        }

        /// <summary>
        /// This tests the keyword of the book's varNameMode as a prefix.
        /// </summary>
        internal bool IsKeyword(String s)
        {
            // Ordinal prefix test: with keyword "**", "**name" matches and "*name" does not, and
            // null or empty never matches.
            if (string.IsNullOrEmpty(s) || string.Compare(s, 0, GetKeyword(), 0, GetKeyword().Length, StringComparison.Ordinal) != 0) return false;

            return true;
        }

        /// <summary>
        /// Shared mode reads the static keyword, and every other mode reads this book's own.
        /// </summary>
        internal String GetKeyword()
        {
            switch (varNameMode)
            {
                case VarNameMode.Shared:
                    return sharedKeyword;
                case VarNameMode.Individual:
                    return keyword;
                case VarNameMode.Exclusive:
                    break;
            }
            return keyword;
        }

        /// <summary>
        /// Null or empty input is ignored. Shared mode changes the static keyword, and so the
        /// keyword of every book in Shared mode; other modes change only this book's.
        /// </summary>
        internal void SetKeyword(String s)
        {
            if (string.IsNullOrEmpty(s)) return;
            switch (varNameMode)
            {
                case VarNameMode.Shared:
                    sharedKeyword = s;
                    break;
                case VarNameMode.Individual:
                    keyword = s;
                    break;
                case VarNameMode.Exclusive:
                    keyword = s;
                    break;
                default:
                    keyword = s;
                    break;
            }
        }
        /// <summary>
        /// Sets the static keyword whatever varNameMode is, and unlike SetKeyword it accepts null
        /// or empty.
        /// </summary>
        internal static void SetSharedKeyword(String s)
        {
            sharedKeyword = s;
        }
        /// <summary>
        /// Shared mode reads the static insert mode, and every other mode reads this book's own.
        /// </summary>
        internal int GetInsertMode()
        {
            switch (varNameMode)
            {
                case VarNameMode.Shared:
                    return sharedInsertMode;
                case VarNameMode.Individual:
                    return insertMode;
                case VarNameMode.Exclusive:
                    break;
            }
            return insertMode;
        }
        /// <summary>
        /// Shared mode changes the insert mode of every book in Shared mode; other modes change
        /// only this book's. Any value is accepted.
        /// </summary>
        internal void SetInsertMode(int mode)
        {
            switch (varNameMode)
            {
                case VarNameMode.Shared:
                    sharedInsertMode = mode;
                    break;
                case VarNameMode.Individual:
                    insertMode = mode;
                    break;
                case VarNameMode.Exclusive:
                    insertMode = mode;
                    break;
                default:
                    insertMode = mode;
                    break;
            }
        }
        /// <summary>
        /// Sets the static insert mode whatever varNameMode is.
        /// </summary>
        internal static void SetSharedInsertMode(int mode)
        {
            sharedInsertMode = mode;
        }
        internal VarNameMode GetVarNameMode()
        {
            return varNameMode;
        }
        /// <summary>
        /// Switching modes copies no values between the static fields and this book's fields.
        /// </summary>
        internal void SetVarNameMode(VarNameMode value)
        {
            varNameMode = value;
        }
    }
}
