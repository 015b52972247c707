/*
 * Builds new books from each version's templates with XlsxZip.CreateXmlx and binds them with
 * GetElementData, which reads its parts from the filled zip. The tests then check the version
 * numbers and strict flag. They also check how a new sheet is wired across the workbook,
 * relationships, content types and zip entries, and how names are matched against a keyword.
 */
using JalvoRia.Xlsx;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
	public class WorkbookTests
	{
		/// <summary>
		/// Each row gives a version, the lastEdited value of its fileVersion, the application
		/// version and whether the book is strict; the T versions are the strict ones, and 2016 and
		/// 2019 share application version 16 but differ in lastEdited.
		/// </summary>
		[Theory]
		[InlineData(xlsxVersion.Xlsx2007, "4", "12", false)]
		[InlineData(xlsxVersion.Xlsx2010, "5", "14", false)]
		[InlineData(xlsxVersion.Xlsx2013, "6", "15", false)]
		[InlineData(xlsxVersion.Xlsx2016, "6", "16", false)]
		[InlineData(xlsxVersion.Xlsx2019, "7", "16", false)]
		[InlineData(xlsxVersion.Xlsx2013T, "6", "15", true)]
		[InlineData(xlsxVersion.Xlsx2016T, "6", "16", true)]
		[InlineData(xlsxVersion.Xlsx2019T, "7", "16", true)]
		public void EachVersionsNewBookBindsWithTheNumbersThatPickItsTemplates(xlsxVersion version, string lastEdited, string appVersion, bool strict)
		{
			using (XlsxZip zip = new XlsxZip())
			using (XlsxBookData book = new XlsxBookData())
			{
				zip.CreateXmlx((int)version);
				Assert.True(book.GetElementData(zip));
				Assert.Equal(lastEdited, book.GetFileVersion().lastEdited.value);
				Assert.Equal(appVersion, book.GetAppVersion());
				Assert.Equal(strict, book.isStrict);
				// A new book starts with a single cell format.
				Assert.Equal(1, book.GetXfCount());
			}
		}

		[Fact]
		public void CreateNewSheetAddsPartRelationshipOverrideAndEntry()
		{
			using (XlsxZip zip = new XlsxZip())
			using (XlsxBookData book = new XlsxBookData())
			{
				zip.CreateXmlx((int)xlsxVersion.Xlsx2019T);
				book.GetElementData(zip);
				// Sheet names must be unique regardless of case, so DATA is refused after Data,
				// and a name with a slash is refused; a null name gets the default Sheet2 here.
				Assert.True(book.CreateNewSheet("Data", -1, null));
				Assert.True(book.CreateNewSheet(null, -1, null));
				Assert.False(book.CreateNewSheet("DATA", -1, null));
				Assert.False(book.CreateNewSheet("a/b", -1, null));

				XlsxSheetData sheet = book.SelectSheet(1);
				Assert.Equal("Sheet2", sheet.name);
				// Lookup by name also ignores case.
				Assert.Same(sheet, book.SelectSheet("sheet2"));
				Assert.Equal("rId4", sheet.myOwnRelationship.Id.value);
				Assert.Equal("worksheets/sheet2.xml", sheet.myOwnRelationship.Target.value);
				// A strict book uses the purl.oclc.org namespaces, both for the relationship type
				// and for the new sheet part.
				Assert.Equal("http://purl.oclc.org/ooxml/officeDocument/relationships/worksheet", sheet.myOwnRelationship.Type.value);
				Assert.Same(sheet.xmlsEntry, zip.Search(null, "xl/worksheets/sheet2.xml"));
				Assert.Equal("http://purl.oclc.org/ooxml/spreadsheetml/main", sheet.xmlsEntry.xlsxXml.namespaceURI);
				int childNo = -1;
				// The override is also found by its name with the leading slash.
				Assert.NotNull(book.contentTypes.SearchOverrideName("/xl/worksheets/sheet2.xml", ref childNo));
				Assert.Equal(2, book.workbook.sheets.GetMainChildCount());
				Assert.Equal("2", ((CT_sheet)book.workbook.sheets.mainNodeList[1]).sheetId.value);
				Assert.Equal("rId4", ((CT_sheet)book.workbook.sheets.mainNodeList[1]).r_id.value);
			}
		}

		[Fact]
		public void BookWithItsOwnKeywordTestsNamesAgainstIt()
		{
			using (XlsxBookData book = new XlsxBookData())
			{
				book.SetVarNameMode(VarNameMode.Individual);
				book.SetKeyword("##");
				// Only names that start with the book's own keyword match.
				Assert.True(book.IsKeyword("##name"));
				Assert.False(book.IsKeyword("**name"));
			}
		}
	}
}
