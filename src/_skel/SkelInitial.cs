// SKELETON: replaced by src/Xlsx/XlsxInitial.cs and the .resx files; delete when done.
using System;
using JalvoRia.ExcelCreator;
namespace JalvoRia.Xlsx
{
	internal static class XlsxInitial
	{
		internal static string Content_Types = "";
		internal static string core = "";
		internal static string Relationships = "";
		internal static string RootRelationships(xlsxVersion v) { throw new NotImplementedException(); }
		internal static string app(xlsxVersion v) { throw new NotImplementedException(); }
		internal static string styles(xlsxVersion v) { throw new NotImplementedException(); }
		internal static string workbook(xlsxVersion v) { throw new NotImplementedException(); }
		internal static string theme(xlsxVersion v) { throw new NotImplementedException(); }
		internal static string worksheet(xlsxVersion v) { throw new NotImplementedException(); }
	}
}
namespace JalvoRia.ExcelCreator.Properties
{
	internal class Resources
	{
		internal static System.Globalization.CultureInfo Culture { get; set; }
		internal static string Action => null; internal static string Attr => null; internal static string BreakCount => null; internal static string CannotOpen => null;
		internal static string Clear => null; internal static string ComboFile => null; internal static string Copy => null; internal static string Create => null;
		internal static string DataKind => null; internal static string Delete => null; internal static string Document => null; internal static string DupOpen => null;
		internal static string EmbedFile => null; internal static string EndOfData => null; internal static string ErrorValue => null; internal static string FileHandle => null;
		internal static string Function => null; internal static string Insert => null; internal static string Internal => null; internal static string InternalMemory => null;
		internal static string InvalidFileName => null; internal static string Length => null; internal static string Locate => null; internal static string MaxFileName => null;
		internal static string Memory => null; internal static string Mutex => null; internal static string NoData => null; internal static string NotOpen => null;
		internal static string NotSheet => null; internal static string NotVariable => null; internal static string Param => null; internal static string Paste => null;
		internal static string Protect => null; internal static string SaveAbort => null; internal static string SaveDelete => null; internal static string SaveStream => null;
		internal static string SheetNo => null; internal static string Stream => null; internal static string TempCreate => null; internal static string TempOpen => null;
		internal static string VarPoint => null; internal static string Version => null; internal static string Write => null;
	}
}
