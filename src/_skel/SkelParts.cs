// SKELETON: replaced by the real package-part and shared-string classes; delete when done.
using System;
using System.Xml;
using System.Collections.Generic;
namespace JalvoRia.Xlsx
{
	internal class CT_Types : XlsxBase
	{
		public CT_Types(XmlReader reader, XlsxBase parent) { }
		internal void CreateDefault(string extension, string contentType, bool modify) { }
		internal void CreateOverride(string partName, string contentType) { }
		internal void CreateOverrideOfficedocument(string partName, string contentTypeSuffix) { }
		internal CT_Override SearchOverrideName(string partName, ref int childNo) { throw new NotImplementedException(); }
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) { throw new NotImplementedException(); }
	}
	internal class CT_Default : XlsxBase { internal XlsxBaseAttr extension; internal XlsxBaseAttr contentType; }
	internal class CT_Override : XlsxBase { internal XlsxBaseAttr partName; internal XlsxBaseAttr contentType; }
	internal class CT_Relationships : XlsxBase
	{
		public CT_Relationships(XmlReader reader, XlsxBase parent) { }
		internal CT_Relationship CreateRelationship(string type, string target, string relationshipBase) { throw new NotImplementedException(); }
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) { throw new NotImplementedException(); }
	}
	internal class CT_Relationship : XlsxBase { internal XlsxBaseAttr Id; internal XlsxBaseAttr Type; internal XlsxBaseAttr Target; }
	internal class CT_app : XlsxBase { internal XlsxBase appVersion; public CT_app(XmlReader reader, XlsxBase parent) { } }
	internal class CT_workbook : XlsxBase
	{
		internal CT_fileVersion fileVersion;
		internal XlsxBaseAttr conformance;
		internal XlsxBase bookViews;
		internal CT_sheets sheets;
		internal CT_definedNames definedNames;
		internal CT_calcPr calcPr;
		internal CT_Relationships workbookRelationships;
		internal XlsxBookData xlsxBookData;
		public CT_workbook(XmlReader reader, XlsxBase parent) { }
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) { throw new NotImplementedException(); }
	}
	internal class CT_sheets : XlsxBase
	{
		internal int maxSheetId;
		internal CT_sheet CreateSheet(bool modify) { throw new NotImplementedException(); }
		internal CT_sheet SelectId(string rId, ref int sheetNo) { throw new NotImplementedException(); }
	}
	internal class CT_sheet : XlsxBase { internal XlsxBaseAttr name; internal XlsxBaseAttr sheetId; internal XlsxBaseAttr r_id; internal int internalSheetId; }
	internal class CT_fileVersion : XlsxBase { internal XlsxBaseAttr lastEdited; }
	internal class CT_calcPr : XlsxBase { internal XlsxBaseAttr fullCalcOnLoad; }
	internal class CT_workbookView : XlsxBase { internal XlsxBaseAttr activeTab; internal XlsxBaseAttr firstSheet; }
	internal class CT_definedNames : XlsxBase { internal int SearchDefinedNameNo(DefinedNameKey key) { throw new NotImplementedException(); } }
	internal class CT_definedName : XlsxBase { }
	internal class DefinedNameKey { }
	internal class CT_table : XlsxBase { internal XlsxBaseAttr id; public CT_table(XmlReader reader, XlsxBase parent) { } }
	internal class InternalFileName
	{
		internal string fileName;
		internal string GetRelationsipsFileName() { throw new NotImplementedException(); }
		internal void ReNewFileName(string target) { }
	}
	internal class XlsxSharedStrings
	{
		internal CT_sst sst;
		internal XmlsEntry xmlsEntry;
		internal CT_Relationship myOwnRelationship;
		public XlsxSharedStrings(XmlReader reader) { }
		public void Dispose() { }
	}
	internal class CT_sst : XlsxBase { internal XlsxSstIndex sst; }
	internal class XlsxSstIndex
	{
		internal bool isValid;
		internal List<XlsxStr> mainNodeList = new List<XlsxStr>();
		internal SortedDictionary<XlsxStr, int> sortedDictionary = new SortedDictionary<XlsxStr, int>();
	}
	internal class XlsxStr { internal string s; }
	internal class CT_si : XlsxBase { internal XlsxBase t; internal int vMode; internal string vValue; internal int vParam; }
	internal class CT_r : XlsxBase { internal XlsxBase t; }
	internal class XlsxCustom { public void Dispose() { } }
}
