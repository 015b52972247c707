/*
 * Parses worksheet XML straight into XlsxSheetData and then checks the output. The tests cover a
 * full round trip, how rows and cells are read with and without refAttrMode, and how WriteValue
 * streams cells before SetFooterElementData finishes the part. Read wires an entry, its reader and
 * the sheet together before parsing. Written loads the output and disposes the entry, so each
 * sheet is written and read back once.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using JalvoRia.Xlsx;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
	public class WorksheetTests
	{
		private const string Head = "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\""
			+ " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";

		/// <summary>
		/// The namespace is taken from the reader after Attach; the back-link from the worksheet to
		/// its sheet data is set only after GetElementData has built the worksheet.
		/// </summary>
		private static XlsxSheetData Read(string xml, bool refAttrMode)
		{
			XmlsEntry entry = new XmlsEntry();
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreWhitespace = true;
			entry.xlsxXml.reader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(xml)), settings);
			entry.xlsxXml.Attach();
			entry.xlsxXml.namespaceURI = entry.xlsxXml.reader.NamespaceURI;
			entry.refAttrMode = refAttrMode;
			XlsxSheetData sheetData = new XlsxSheetData();
			sheetData.xmlsEntry = entry;
			Assert.True(sheetData.GetElementData(entry));
			sheetData.worksheet.xlsxSheetData = sheetData;
			return sheetData;
		}

		/// <summary>The part that the sheet wrote; its entry and temporary file are disposed.</summary>
		private static XDocument Written(XlsxSheetData sheetData)
		{
			using (sheetData.xmlsEntry)
			{
				return XDocument.Load(sheetData.xmlsEntry.xlsxXml.temporaryFile.GetFileName());
			}
		}

		[Fact]
		public void WorksheetWrittenBackKeepsItsXml()
		{
			string xml = Head + " xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\""
				+ " xmlns:x14ac=\"http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac\" mc:Ignorable=\"x14ac\">"
				+ "<dimension ref=\"A1:B2\"/><sheetViews><sheetView tabSelected=\"1\" workbookViewId=\"0\"><selection activeCell=\"B2\" sqref=\"B2\"/></sheetView></sheetViews>"
				+ "<sheetFormatPr defaultRowHeight=\"15\" x14ac:dyDescent=\"0.25\"/><cols><col min=\"1\" max=\"2\" width=\"12\" customWidth=\"1\"/></cols>"
				+ "<sheetData><row r=\"1\" spans=\"1:2\"><c r=\"A1\" s=\"1\"><v>5</v></c><c r=\"B1\" t=\"s\"><v>0</v></c></row>"
				+ "<row r=\"2\"><c r=\"B2\"><f>A1*2</f><v>10</v></c></row></sheetData>"
				+ "<mergeCells count=\"1\"><mergeCell ref=\"A3:B3\"/></mergeCells>"
				+ "<pageMargins left=\"0.7\" right=\"0.7\" top=\"0.75\" bottom=\"0.75\" header=\"0.3\" footer=\"0.3\"/>"
				+ "<pageSetup orientation=\"portrait\" r:id=\"rId1\"/><rowBreaks count=\"1\" manualBreakCount=\"1\"><brk id=\"4\" max=\"16383\" man=\"1\"/></rowBreaks></worksheet>";
			XlsxSheetData sheetData = Read(xml, true);
			// SetModify forces a full rewrite, which the comparison below then checks.
			sheetData.worksheet.SetModify();
			Assert.True(sheetData.SetElementData(sheetData.xmlsEntry));

			// The written root must match the source element for element and attribute for
			// attribute, including the mc and x14ac markup and the r:id.
			Assert.True(XNode.DeepEquals(XDocument.Parse(xml).Root, Written(sheetData).Root));
		}

		[Fact]
		public void RowsAreReadOnlyWithRefAttrMode()
		{
			string xml = Head + "><cols><col min=\"2\" max=\"4\" style=\"5\"/><col min=\"6\" max=\"6\"/></cols><sheetData>"
				+ "<row r=\"3\" s=\"2\" customFormat=\"1\"><c r=\"B3\" s=\"7\"><v>12</v></c><c><v>1.5</v></c></row><row><c t=\"s\"><v>4</v></c></row>"
				+ "</sheetData><pageMargins left=\"0.7\"/></worksheet>";

			CT_sheetData rows = Read(xml, true).worksheet.sheetData;
			// Rows and cells are addressed from zero: row 2 is r="3" and cell 1 is column B.
			CT_row row = rows.SelectRow(2, false);
			Assert.Equal("2", row.s.value);
			CT_c b3 = row.SelectCell(1, false);
			// B3 takes internals 7 from s="7" and keeps its number 12 in vValue, with vMode 1.
			Assert.Equal((7, 1, 12), (b3.internals, (int)b3.vMode, b3.vValue));
			// A cell without r follows the one before it, so this is C3; its 1.5 stays as text in
			// v.
			CT_c c3 = row.SelectCell(2, false);
			Assert.Equal("1.5", c3.v.nodeValue);
			// A row without r follows row 3 as row 4, and its cell without r starts at column A.
			CT_c a4 = rows.SelectRow(3, false).SelectCell(0, false);
			Assert.Equal((0, 3, 4), (a4.rx, a4.ry, a4.vValue));
			XlsxCellValue stringIndex = new XlsxCellValue();
			Assert.True(a4.GetCellValue(ref stringIndex));
			// For t="s" the value is the shared string index 4 as a Long, not the string itself.
			Assert.Equal((XlsxCellValueType.Long, 4), (stringIndex.valueType, stringIndex.lVal));

			XlsxSheetData plain = Read(xml, false);
			// Without refAttrMode no rows are kept, yet the elements after sheetData, such as
			// pageMargins, are still read.
			Assert.Equal(0, plain.worksheet.sheetData.GetMainChildCount());
			Assert.NotNull(plain.worksheet.pageMargins);
			// Column xf numbers are zero-based: col min 2 max 4 style 5 covers indexes 1 to 3.
			// Index 4 has no col, and the col at index 5 has no style, so both give -1, as does
			// index 0.
			Assert.Equal(new[] { -1, 5, 5, -1, -1 }, new[] { plain.GetColXfNo(0), plain.GetColXfNo(1), plain.GetColXfNo(3), plain.GetColXfNo(4), plain.GetColXfNo(5) });
		}

		[Fact]
		public void WriteValueStreamsCellsInOrder()
		{
			// The sheet is read without refAttrMode, so the existing A1 is not kept and only the
			// cells written here appear.
			XlsxSheetData sheetData = Read(Head + "><sheetData><row r=\"1\"><c r=\"A1\"><v>1</v></c></row></sheetData><pageMargins left=\"0.7\"/></worksheet>", false);
			CT_sheetData rows = sheetData.worksheet.sheetData;
			XlsxCellValue value = new XlsxCellValue();
			value.valueType = XlsxCellValueType.Long;
			value.lVal = 3;

			// Arguments are column, then row, and each write must come after the last one in
			// row-then-column order. B1 again fails, and so does A1 after B1. A3 is accepted, and
			// F2 after row 3 fails.
			Assert.True(rows.WriteValue(1, 0, value));
			Assert.False(rows.WriteValue(1, 0, value));
			Assert.False(rows.WriteValue(0, 0, value));
			Assert.True(rows.WriteValue(0, 2, value));
			Assert.False(rows.WriteValue(5, 1, value));
			// SetFooterElementData closes the rows and writes the rest of the part, here
			// pageMargins.
			Assert.True(sheetData.SetFooterElementData(sheetData.xmlsEntry));

			XDocument written = Written(sheetData);
			XNamespace main = written.Root.Name.Namespace;
			Assert.Equal(new[] { "B1", "A3" }, System.Linq.Enumerable.Select(written.Root.Descendants(main + "c"), c => (string)c.Attribute("r")));
			Assert.NotNull(written.Root.Element(main + "pageMargins"));

			// The other path builds each cell as an object; its type goes on the cell.
			XlsxSheetData objects = Read(Head + "><sheetData/></worksheet>", false);
			// Setting writeCellUnit to false selects the object path for this entry.
			objects.xmlsEntry.writeCellUnit = false;
			XlsxCellValue date = new XlsxCellValue();
			date.valueType = XlsxCellValueType.DateString;
			date.s = "2026-01-02T03:04:05";
			Assert.True(objects.worksheet.sheetData.WriteValue(0, 0, date));
			Assert.True(objects.SetFooterElementData(objects.xmlsEntry));
			XDocument built = Written(objects);
			// A DateString value is written with t="d"; main is reused because both sheets use the
			// same namespace.
			Assert.Equal("d", (string)built.Root.Descendants(main + "c").Single().Attribute("t"));
		}
	}
}
