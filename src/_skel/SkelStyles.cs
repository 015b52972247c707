// SKELETON: replaced by the real style classes; delete when done.
using System;
using System.Xml;
namespace JalvoRia.Xlsx
{
	internal class XlsxStyles
	{
		internal CT_styleSheet styleSheet;
		internal XmlsEntry xmlsEntry;
		public XlsxStyles(XmlsEntry entry) { }
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) { throw new NotImplementedException(); }
		public void Dispose() { }
	}
	internal class CT_styleSheet : XlsxBase
	{
		internal CT_numFmts numFmts;
		internal CT_fonts fonts;
		internal CT_fills fills;
		internal CT_borders borders;
		internal CT_cellXfs cellStyleXfs;
		internal CT_cellXfs cellXfs;
		internal CT_cellStyles cellStyles;
		internal XlsxBase dxfs;
		internal CT_tableStyles tableStyles;
		internal CT_colors colors;
		internal CT_numFmts CreateNumFmts() { throw new NotImplementedException(); }
	}
	internal class CT_cellXfs : XlsxBase { internal int SearchXfNo(XFKey key) { throw new NotImplementedException(); } }
	internal class CT_xf : XlsxBase { }
	internal class XFKey { }
	internal class CT_fonts : XlsxBase { internal int SearchFontNo(FontKey key) { throw new NotImplementedException(); } }
	internal class CT_font : XlsxBase
	{
		internal FontKey fontKey;
		internal CT_fontName name;
		internal CT_fontSize sz;
		internal void DeleteScheme() { }
	}
	internal class CT_fontName : XlsxBase { internal XlsxBaseAttr val; }
	internal class CT_fontSize : XlsxBase { internal XlsxBaseAttr val; }
	internal class FontKey { internal string name; internal FontAttr attr; }
	internal class FontAttr { internal double sz; }
	internal class CT_fills : XlsxBase { internal int SearchFillNo(FillKey key) { throw new NotImplementedException(); } }
	internal class CT_fill : XlsxBase { }
	internal class FillKey { }
	internal class CT_borders : XlsxBase { internal int SearchBorderNo(BorderKey key) { throw new NotImplementedException(); } }
	internal class CT_border : XlsxBase { }
	internal class BorderKey { }
	internal class CT_numFmts : XlsxBase { internal int SearchNumFmtNo(NumFmtKey key) { throw new NotImplementedException(); } }
	internal class CT_numFmt : XlsxBase { internal int internalNumFmtId; }
	internal class NumFmtKey { internal int numFmtId; }
	internal class CT_cellStyles : XlsxBase { internal int SearchCellStyleNo(CellStyleKey key) { throw new NotImplementedException(); } }
	internal class CT_cellStyle : XlsxBase { }
	internal class CellStyleKey { }
	internal class CT_dxf : XlsxBase { }
	internal class CT_colors : XlsxBase { internal XlsxBase indexedColors; }
	internal class CT_rgbColor : XlsxBase { }
	internal class CT_tableStyles : XlsxBase { internal int SearchTableStyleNo(string name) { throw new NotImplementedException(); } }
	internal class CT_color : XlsxBase { internal ColorDefine colorDefine; internal void KeyToTag() { } }
	internal class ColorDefine { }
	internal static class ST_SchemeColorVal
	{
		internal static int GetIndex(string schemeColorName) { throw new NotImplementedException(); }
		internal static int GetColorFromIndex(int index) { throw new NotImplementedException(); }
	}
}
