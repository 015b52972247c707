// SKELETON: replaced by the real worksheet classes and ExpressCore; delete when done.
using System;
using System.Xml;
using JalvoRia.ExcelCreator;
namespace JalvoRia.Xlsx
{
	internal class XlsxSheetData : XlsxDisposable
	{
		internal XlsxBookData xlsxBookData;
		internal CT_worksheet worksheet;
		internal CT_sheet sheet;
		internal XmlsEntry xmlsEntry;
		internal CT_Relationship myOwnRelationship;
		internal string name;
		internal bool GetElementData(XmlsEntry entry) { throw new NotImplementedException(); }
		internal bool SetElementData(XmlsEntry entry) { throw new NotImplementedException(); }
		internal bool SetHeaderElementData(XmlsEntry entry) { throw new NotImplementedException(); }
		internal bool SetFooterElementData(XmlsEntry entry) { throw new NotImplementedException(); }
		internal int GetColXfNo(int sx) { throw new NotImplementedException(); }
	}
	internal class CT_worksheet : XlsxBase
	{
		internal XlsxBookData xlsxBookData;
		internal XlsxSheetData xlsxSheetData;
		internal int ownSheetIndex;
		internal CT_sheetData sheetData;
		internal CT_sheetFormatPr sheetFormatPr;
		internal CT_AlternateContent alternateContent;
	}
	internal class CT_sheetFormatPr : XlsxBase { internal XlsxBaseAttr customHeight; internal XlsxBaseAttr defaultRowHeight; }
	internal class CT_brk : XlsxBase { internal XlsxBaseAttr id; internal XlsxBaseAttr max; internal XlsxBaseAttr man; internal int internalId; }
	internal class CT_row : XlsxBase
	{
		internal XlsxBaseAttr r, spans, ht, customHeight, hidden, s;
		internal int ry;
		internal int defrx = -1;
		internal CT_c SelectCell(int sx, bool create) { throw new NotImplementedException(); }
		internal bool RemoveCell(int sx) { throw new NotImplementedException(); }
	}
	internal class CT_AlternateContent : XlsxBase { internal CT_Choice choice; }
	internal class CT_Choice : XlsxBase { internal CT_controls controls; internal CT_control control; }
	internal class CT_controls : XlsxBase { }
	internal class CT_control : XlsxBase { internal XlsxBaseAttr shapeId; }
}
namespace JalvoRia.ExcelCreator.Xlsx
{
	internal class ExpressCore
	{
		public ExpressCore(int key) { }
		internal ErrorNo ErrorNo { get { return ErrorNo.None; } }
		internal int SheetNo { set { } }
		internal bool RefAttrMode { get; set; }
		internal string TemporaryPath { set { } }
		internal object Value { set { } }
		internal int AttrNo { get; set; }
		internal void Cell(string c) { }
		internal void Cell(string c, int cx, int cy) { }
		internal void Pos(int sx, int sy) { }
		internal void Pos(int sx, int sy, int ex, int ey) { }
		internal void Value2(object value, int attrNo) { }
		internal void SetDataSource(object dataSource) { }
		internal int CreateBook(string fileName, int sheetCount, xlsxVersion version) { return -1; }
		internal int OpenBook(string fileName, string templateName) { return -1; }
		internal void CloseBook(bool closeMode) { }
	}
}
