/*
 * Drives CreatorExpress through its public calls under xUnit and checks each saved package by
 * reading its parts back through XlsxFile. Every test gets its own temporary folder, and the
 * constructor makes it the creator's TemporaryPath, so temporary files and finished books both
 * land where Dispose deletes them. Most tests follow one order: CreateBook or OpenBook, select
 * cells with Cell or Pos, assign Value, then CloseBook(true). The assertions read the zip only
 * after CloseBook has saved it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using JalvoRia.ExcelCreator.Xlsx;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
	/// <summary>
	/// The public calls of CreatorExpress as a caller uses them, each reading the saved file back.
	/// </summary>
	public class CreatorExpressTests : IDisposable
	{
		/// <summary>
		/// A new GUID per instance keeps runs apart, and xUnit builds a new instance for each test,
		/// so every test starts with an empty folder and a creator with no book open.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "xlsxtest" + Guid.NewGuid().ToString("N"));
		private readonly CreatorExpress creator = new CreatorExpress();

		public CreatorExpressTests()
		{
			Directory.CreateDirectory(folder);
			creator.TemporaryPath = folder;
		}

		/// <summary>
		/// The creator is disposed before the folder goes, and the delete is recursive because some
		/// tests make a temp subfolder inside it.
		/// </summary>
		public void Dispose()
		{
			creator.Dispose();
			Directory.Delete(folder, true);
		}

		private string PathOf(string name)
		{
			return Path.Combine(folder, name);
		}

		private const string Sheet1 = "xl/worksheets/sheet1.xml";

		[Fact]
		public void CreateBook_WritesTheSheetsOfTheVersion()
		{
			string file = PathOf("new.xlsx");
			// CreateBook returns 0 on success and -1 on failure, as later tests show; a book of 3
			// sheets gets the names Sheet1 to Sheet3 and one part for each sheet.
			Assert.Equal(0, creator.CreateBook(file, 3, xlsxVersion.Xlsx2010));
			creator.CloseBook(true);

			Assert.Equal(ErrorNo.None, creator.ErrorNo);
			XDocument workbook = XlsxFile.Part(file, "xl/workbook.xml");
			Assert.Equal(new[] { "Sheet1", "Sheet2", "Sheet3" },
				workbook.Descendants(XlsxFile.Main + "sheet").Select(s => (string)s.Attribute("name")));
			Assert.Equal("5", (string)workbook.Root.Element(XlsxFile.Main + "fileVersion").Attribute("lastEdited"));
			Assert.Contains("xl/worksheets/sheet3.xml", XlsxFile.Names(file));
			Assert.Contains("xl/styles.xml", XlsxFile.Names(file));
			using (ZipArchive zip = ZipFile.OpenRead(file))
			{
				// Entries are stamped when the book is saved, so only the current year is
				// compared.
				Assert.Equal(DateTime.Now.Year, zip.GetEntry("xl/workbook.xml").LastWriteTime.Year);
			}
		}

		[Fact]
		public void CreateBook_Strict_UsesStrictNamespaces()
		{
			string file = PathOf("strict.xlsx");
			// Xlsx2019T writes a strict book: conformance="strict" on the workbook, the sheet's id
			// in the strict relationships namespace, and the sheet part in the strict main
			// namespace.
			creator.CreateBook(file, 1, xlsxVersion.Xlsx2019T);
			creator.Cell("A1").Value = 1;
			creator.CloseBook(true);

			XDocument workbook = XlsxFile.Part(file, "xl/workbook.xml");
			Assert.Equal("strict", (string)workbook.Root.Attribute("conformance"));
			XNamespace strictRel = "http://purl.oclc.org/ooxml/officeDocument/relationships";
			Assert.NotNull(workbook.Descendants().Single(e => e.Name.LocalName == "sheet").Attribute(strictRel + "id"));
			Assert.Equal("http://purl.oclc.org/ooxml/spreadsheetml/main", XlsxFile.Part(file, Sheet1).Root.Name.NamespaceName);
		}

		[Fact]
		public void Value_WritesEachKindOfValue()
		{
			string file = PathOf("values.xlsx");
			creator.CreateBook(file, 1, xlsxVersion.Xlsx2016);
			// Each number must come out as its shortest text: 1.1f is expected as "1.1", not the
			// longer digits the float shows once widened to double, and 2.25m keeps its two
			// places.
			creator.Cell("A1").Value = 42;
			creator.Cell("B1").Value = 9876543210L;
			creator.Cell("C1").Value = 1.5;
			creator.Cell("D1").Value = 1.1f;
			creator.Cell("E1").Value = 2.25m;
			// A string is written inline with t="str" and keeps its surrounding spaces; a DateTime
			// gets t="d" and an ISO text with no fraction or zone.
			creator.Cell("A2").Value = " text ";
			creator.Cell("B2").Value = new DateTime(2026, 1, 2, 3, 4, 5);
			// The control character goes through XlsxShared.GetControlString, so the stored text
			// is its _xHHHH_ escape.
			creator.Cell("C2").Value = "a\u0001b";
			creator.CloseBook(true);

			Dictionary<string, XElement> cells = XlsxFile.Cells(file, Sheet1);
			Assert.Equal("42", XlsxFile.Value(cells["A1"]));
			Assert.Equal("9876543210", XlsxFile.Value(cells["B1"]));
			Assert.Equal("1.5", XlsxFile.Value(cells["C1"]));
			Assert.Equal("1.1", XlsxFile.Value(cells["D1"]));
			Assert.Equal("2.25", XlsxFile.Value(cells["E1"]));
			Assert.Equal("str", (string)cells["A2"].Attribute("t"));
			Assert.Equal(" text ", XlsxFile.Value(cells["A2"]));
			Assert.Equal("d", (string)cells["B2"].Attribute("t"));
			Assert.Equal("2026-01-02T03:04:05", XlsxFile.Value(cells["B2"]));
			Assert.Equal("a_x0001_b", XlsxFile.Value(cells["C2"]));
		}

		[Fact]
		public void CellAndPos_SelectTheRangeThatIsWritten()
		{
			string file = PathOf("ranges.xlsx");
			creator.CreateBook(file, 1, xlsxVersion.Xlsx2007);
			// A range writes the value into each of its cells, here A1, B1, A2 and B2. The two
			// numbers after "$B$2" move it one column and one row, so 8 lands in C3 despite the
			// '$' marks.
			creator.Cell("A1:B2").Value = 7;
			creator.Cell("$B$2", 1, 1).Value = 8;
			// Pos takes zero-based x then y, so (0, 3) is A4 and (1, 4, 2, 4) is the range B5:C5.
			creator.Pos(0, 3).Value = 9;
			creator.Pos(1, 4, 2, 4).Value = 10;
			creator.CloseBook(true);

			Dictionary<string, XElement> cells = XlsxFile.Cells(file, Sheet1);
			Assert.Equal(new[] { "A1", "B1", "A2", "B2", "C3", "A4", "B5", "C5" }, cells.Keys);
			Assert.Equal("8", XlsxFile.Value(cells["C3"]));
			Assert.Equal("10", XlsxFile.Value(cells["C5"]));
		}

		[Fact]
		public void SheetNo_EachSheetKeepsItsOwnWritePosition()
		{
			string file = PathOf("sheets.xlsx");
			// Sheet 0 stops at C3 while sheet 1 is written, and D3 is still accepted after
			// switching back, so each sheet keeps track of its own last written cell.
			creator.CreateBook(file, 2, xlsxVersion.Xlsx2013);
			creator.Cell("C3").Value = "first";
			creator.SheetNo = 1;
			creator.Cell("A1").Value = "second";
			creator.SheetNo = 0;
			creator.Cell("D3").Value = "first again";
			Assert.Equal(ErrorNo.None, creator.ErrorNo);
			creator.CloseBook(true);

			Assert.Equal(new[] { "C3", "D3" }, XlsxFile.Cells(file, Sheet1).Keys);
			Assert.Equal("second", XlsxFile.Value(XlsxFile.Cells(file, "xl/worksheets/sheet2.xml")["A1"]));
		}

		[Fact]
		public void AttrNo_StylesTheWrittenCells()
		{
			string file = PathOf("attr.xlsx");
			creator.CreateBook(file, 1, xlsxVersion.Xlsx2019);
			// An AttrNo set on the selected cell is applied to the value written through it, and
			// Value2 takes the value and the style number in one call; C1 gets neither and so
			// carries no s attribute.
			Cell cell = creator.Cell("A1");
			cell.AttrNo = 0;
			Assert.Equal(0, cell.AttrNo);
			cell.Value = 1;
			creator.Cell("B1").Value2(2, 0);
			creator.Cell("C1").Value = 3;
			creator.CloseBook(true);

			Dictionary<string, XElement> cells = XlsxFile.Cells(file, Sheet1);
			Assert.Equal("0", (string)cells["A1"].Attribute("s"));
			Assert.Equal("0", (string)cells["B1"].Attribute("s"));
			Assert.Null(cells["C1"].Attribute("s"));
		}

		[Fact]
		public void SetDataSource_WritesTheTableFromTheSelectedCell()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Count", typeof(int));
			table.Rows.Add("a", 1);
			table.Rows.Add(DBNull.Value, 2);
			string file = PathOf("table.xlsx");
			creator.CreateBook(file, 1, xlsxVersion.Xlsx2019);
			// Cell with no assignment only selects B2 as the origin, and no header row is written:
			// the first row's values go to B2 and C2. The DBNull writes nothing, so B3 is missing.
			creator.Cell("B2");
			creator.SetDataSource(table);
			Assert.Equal(ErrorNo.None, creator.ErrorNo);
			creator.CloseBook(true);

			Dictionary<string, XElement> cells = XlsxFile.Cells(file, Sheet1);
			Assert.Equal(new[] { "B2", "C2", "C3" }, cells.Keys);
			Assert.Equal("a", XlsxFile.Value(cells["B2"]));
			Assert.Equal("2", XlsxFile.Value(cells["C3"]));
		}

		[Fact]
		public void OpenBook_WritesIntoTheTemplateAndKeepsWhatItDoesNotTouch()
		{
			string template = PathOf("template.xlsx");
			// The template gets a second sheet with content, so there is a part whose bytes can be
			// compared after the fill.
			creator.CreateBook(template, 2, xlsxVersion.Xlsx2019);
			creator.SheetNo = 1;
			creator.Cell("A1").Value = "kept";
			creator.CloseBook(true);

			string file = PathOf("filled.xlsx");
			Assert.Equal(0, creator.OpenBook(file, template));
			creator.Cell("B2").Value = "new";
			creator.CloseBook(true);

			Assert.Equal(ErrorNo.None, creator.ErrorNo);
			Assert.Equal("new", XlsxFile.Value(XlsxFile.Cells(file, Sheet1)["B2"]));
			// The second sheet and the styles part are not modified, so the saved bytes match the
			// template's; XlsxSheetData and XlsxStyles skip writing a part that has bytes and a
			// clear modify flag.
			Assert.Equal(XlsxFile.Bytes(template, "xl/worksheets/sheet2.xml"), XlsxFile.Bytes(file, "xl/worksheets/sheet2.xml"));
			Assert.Equal(XlsxFile.Bytes(template, "xl/styles.xml"), XlsxFile.Bytes(file, "xl/styles.xml"));
		}

		[Fact]
		public void OpenBook_WithoutTemplate_SavesOverTheFile()
		{
			string file = PathOf("same.xlsx");
			creator.CreateBook(file, 1, xlsxVersion.Xlsx2019);
			creator.CloseBook(true);

			// A null template opens the file itself, and CloseBook saves the result over it.
			creator.OpenBook(file, null);
			creator.Cell("A1").Value = 5;
			creator.CloseBook(true);

			Assert.Equal("5", XlsxFile.Value(XlsxFile.Cells(file, Sheet1)["A1"]));
		}

		[Fact]
		public void RefAttrMode_WrittenCellsTakeTheTemplateStyles()
		{
			// cellXfs holds four formats, so style numbers 0 to 3 are valid. The sheet gives
			// column D style 3, row 2 style 2 with customFormat set, and A1 style 1.
			string styles = "<styleSheet xmlns=\"" + XlsxFile.Main.NamespaceName + "\"><fonts count=\"1\"><font><sz val=\"11\"/><name val=\"Calibri\"/></font></fonts>"
				+ "<fills count=\"1\"><fill><patternFill patternType=\"none\"/></fill></fills><borders count=\"1\"><border/></borders>"
				+ "<cellStyleXfs count=\"1\"><xf/></cellStyleXfs><cellXfs count=\"4\"><xf/><xf numFmtId=\"1\"/><xf numFmtId=\"2\"/><xf numFmtId=\"3\"/></cellXfs></styleSheet>";
			string sheet = "<worksheet xmlns=\"" + XlsxFile.Main.NamespaceName + "\"><cols><col min=\"4\" max=\"4\" style=\"3\"/></cols><sheetData>"
				+ "<row r=\"1\"><c r=\"A1\" s=\"1\"><v>0</v></c></row><row r=\"2\" s=\"2\" customFormat=\"1\"/></sheetData></worksheet>";
			string template = PathOf("styled.xlsx");
			XlsxFile.WriteTemplate(template, sheet, styles);

			string file = PathOf("styled-out.xlsx");
			// RefAttrMode is set before OpenBook. With it, A1's AttrNo reads 1 before any write,
			// and each written cell takes the style already there: A1 keeps its own, D1 takes its
			// column's, B2 takes its row's, and B3, covered by neither, gets none.
			creator.RefAttrMode = true;
			creator.OpenBook(file, template);
			Assert.Equal(1, creator.Cell("A1").AttrNo);
			creator.Cell("A1").Value = 10;
			creator.Cell("D1").Value = 11;
			creator.Cell("B2").Value = 12;
			creator.Cell("B3").Value = 13;
			creator.CloseBook(true);

			Dictionary<string, XElement> cells = XlsxFile.Cells(file, Sheet1);
			Assert.Equal("1", (string)cells["A1"].Attribute("s"));
			Assert.Equal("3", (string)cells["D1"].Attribute("s"));
			Assert.Equal("2", (string)cells["B2"].Attribute("s"));
			Assert.Null(cells["B3"].Attribute("s"));
		}

		[Fact]
		public void TemporaryPath_HoldsTheBooksFilesUntilItIsClosed()
		{
			string temporary = PathOf("temp");
			Directory.CreateDirectory(temporary);
			// While the book is open its temporary files sit in this folder, and CloseBook removes
			// them after saving.
			creator.TemporaryPath = temporary;
			creator.CreateBook(PathOf("temp.xlsx"), 2, xlsxVersion.Xlsx2019);
			creator.Cell("A1").Value = 1;
			Assert.NotEmpty(Directory.GetFiles(temporary));
			creator.CloseBook(true);

			Assert.Empty(Directory.GetFiles(temporary));
			Assert.True(File.Exists(PathOf("temp.xlsx")));

			// A written sheet whose temporary file is gone can't be saved.
			creator.CreateBook(PathOf("lost.xlsx"), 1, xlsxVersion.Xlsx2019);
			// Deleting the files after a write makes CloseBook report ErrorNo.Create; the test
			// goes on to read ErrorNo, so the call returns normally.
			creator.Cell("A1").Value = 1;
			foreach (string name in Directory.GetFiles(temporary)) File.Delete(name);
			creator.CloseBook(true);
			Assert.Equal(ErrorNo.Create, creator.ErrorNo);
		}

		[Fact]
		public void CloseBook_False_DiscardsTheBook()
		{
			string file = PathOf("discarded.xlsx");
			creator.CreateBook(file, 1, xlsxVersion.Xlsx2019);
			creator.Cell("A1").Value = 1;
			creator.CloseBook(false);

			// folder is also the temporary path, so an empty folder shows that both the book and
			// its temporary files are gone. The second CreateBook returning 0 shows the creator is
			// free again.
			Assert.Empty(Directory.GetFiles(folder));
			Assert.Equal(0, creator.CreateBook(file, 1, xlsxVersion.Xlsx2019));
			creator.CloseBook(false);
		}

		[Fact]
		public void Errors_AreReportedByCodeEventAndMessage()
		{
			// Each failure sets ErrorNo and raises Error with the same code. Successful calls,
			// such as the first CreateBook, raise nothing, as the expected event list shows.
			List<ErrorNo> raised = new List<ErrorNo>();
			creator.Error += (sender, e) => raised.Add(e.ErrorNo);
			string file = PathOf("errors.xlsx");

			// Writing with no book open gives NotOpen. A missing template gives CannotOpen and an
			// empty file name gives InvalidFileName, both returning -1.
			creator.Cell("A1").Value = 1;
			Assert.Equal(ErrorNo.NotOpen, creator.ErrorNo);
			Assert.Equal(-1, creator.OpenBook(file, PathOf("missing.xlsx")));
			Assert.Equal(ErrorNo.CannotOpen, creator.ErrorNo);
			Assert.Equal(-1, creator.CreateBook("", 1, xlsxVersion.Xlsx2019));
			Assert.Equal(ErrorNo.InvalidFileName, creator.ErrorNo);

			creator.CreateBook(file, 1, xlsxVersion.Xlsx2019);
			// A second CreateBook while a book is open is refused with DupOpen, and the first book
			// stays open for the writes that follow.
			Assert.Equal(-1, creator.CreateBook(PathOf("other.xlsx"), 1, xlsxVersion.Xlsx2019));
			Assert.Equal(ErrorNo.DupOpen, creator.ErrorNo);
			// The book has one sheet, so sheet number 1 is out of range.
			creator.SheetNo = 1;
			Assert.Equal(ErrorNo.SheetNo, creator.ErrorNo);
			creator.Cell("B2").Value = 1;
			// A2 comes before B2, the last written cell, in row order, so writing back is refused
			// with Locate. A0 has no row 0, and y 1048576 is one past XlsxShared.MaxRow.
			creator.Cell("A2").Value = 1;
			Assert.Equal(ErrorNo.Locate, creator.ErrorNo);
			creator.Cell("A0").Value = 1;
			Assert.Equal(ErrorNo.Locate, creator.ErrorNo);
			creator.Pos(0, 1048576).Value = 1;
			Assert.Equal(ErrorNo.Locate, creator.ErrorNo);
			// AttrNo 1 is refused in this new book, and an object of no known value kind gives
			// DataKind.
			creator.Cell("C3").AttrNo = 1;
			Assert.Equal(ErrorNo.Attr, creator.ErrorNo);
			creator.Cell("C3").Value = new object();
			Assert.Equal(ErrorNo.DataKind, creator.ErrorNo);
			// A successful write resets ErrorNo to None. The refused writes leave no cells, so
			// only B2 and C3 are saved.
			creator.Cell("C3").Value = 1;
			Assert.Equal(ErrorNo.None, creator.ErrorNo);
			creator.CloseBook(true);

			Assert.Equal(new[] { ErrorNo.NotOpen, ErrorNo.CannotOpen, ErrorNo.InvalidFileName, ErrorNo.DupOpen, ErrorNo.SheetNo,
				ErrorNo.Locate, ErrorNo.Locate, ErrorNo.Locate, ErrorNo.Attr, ErrorNo.DataKind }, raised);
			Assert.Equal(new[] { "B2", "C3" }, XlsxFile.Cells(file, Sheet1).Keys);
		}

		[Fact]
		public void Value_ThatTheXmlWriterRefuses_IsReportedAndTheBookStillCloses()
		{
			string temporary = PathOf("temp");
			Directory.CreateDirectory(temporary);
			creator.TemporaryPath = temporary;
			string file = PathOf("surrogate.xlsx");
			creator.CreateBook(file, 1, xlsxVersion.Xlsx2019);
			creator.Cell("A1").Value = "before";
			// The XmlWriter refuses a lone high surrogate and the creator reports Write; ErrorNo
			// is still Write after the next assignment.
			creator.Cell("A2").Value = "lone \uD800 surrogate";
			Assert.Equal(ErrorNo.Write, creator.ErrorNo);
			creator.Cell("A3").Value = "after";
			Assert.Equal(ErrorNo.Write, creator.ErrorNo);
			creator.CloseBook(true);

			// CloseBook still finishes: the temporary files are cleared and the same path can be
			// created again, while ErrorNo keeps Write.
			Assert.Equal(ErrorNo.Write, creator.ErrorNo);
			Assert.Empty(Directory.GetFiles(temporary));
			Assert.Equal(0, creator.CreateBook(file, 1, xlsxVersion.Xlsx2019));
			creator.CloseBook(false);
		}

		[Fact]
		public void ErrorMessage_FollowsResourceCulture()
		{
			// SheetNo with no book open sets NotOpen, and its message is then read under two
			// cultures; the invariant culture gives the default, non-English text.
			creator.SheetNo = 0;
			try
			{
				creator.ResourceCulture = CultureInfo.GetCultureInfo("en");
				Assert.Equal("No book is open.", creator.ErrorMessage);
				creator.ResourceCulture = CultureInfo.InvariantCulture;
				Assert.Equal("ブックがオープンされていません。", creator.ErrorMessage);
			}
			finally
			{
				// Reset in finally, so a failed assert doesn't leave the culture set on the
				// creator.
				creator.ResourceCulture = null;
			}
		}
	}
}
