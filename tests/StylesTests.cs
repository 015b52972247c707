/*
 * Checks the styles part through XlsxStyles: a stylesheet is parsed from bytes, searched by key,
 * and rewritten only when marked modified. Counts returns the child counts in a fixed order, so
 * the expected arrays line up with numFmts, fonts, fills, borders, cellStyleXfs, cellXfs,
 * cellStyles and dxfs.
 */
using System.IO;
using System.Text;
using JalvoRia.Xlsx;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
	public class StylesTests
	{
		private const string StylesXml =
			"<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
			"<styleSheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\">" +
			"<numFmts count=\"1\"><numFmt numFmtId=\"164\" formatCode=\"0.000\"/></numFmts>" +
			"<fonts count=\"2\"><font><sz val=\"11\"/><name val=\"Calibri\"/><family val=\"2\"/><scheme val=\"minor\"/></font>" +
			"<font><b/><sz val=\"14\"/><color theme=\"1\"/><name val=\"Arial\"/></font></fonts>" +
			"<fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills>" +
			"<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders>" +
			"<cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs>" +
			"<cellXfs count=\"3\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/>" +
			"<xf numFmtId=\"164\" fontId=\"1\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\"/>" +
			"<xf numFmtId=\"0\" fontId=\"0\" fillId=\"1\" borderId=\"0\" xfId=\"0\"><alignment horizontal=\"center\"/></xf></cellXfs>" +
			"<cellStyles count=\"1\"><cellStyle name=\"Normal\" xfId=\"0\" builtinId=\"0\"/></cellStyles>" +
			"<dxfs count=\"1\"><dxf><font><b/></font></dxf></dxfs>" +
			"<tableStyles count=\"0\" defaultTableStyle=\"TableStyleMedium2\"/>" +
			"</styleSheet>";

		/// <summary>
		/// Wraps the bytes in an entry named as the package's styles part, with fileDataSize set to
		/// the array length, and parses it.
		/// </summary>
		private static XlsxStyles Read(byte[] bytes)
		{
			XmlsEntry entry = new XmlsEntry { fullName = "xl/styles.xml", fileName = "styles.xml", fileData = bytes, fileDataSize = (uint)bytes.Length };
			return new XlsxStyles(entry);
		}

		private static int[] Counts(CT_styleSheet s)
		{
			return new[] {
				s.numFmts.GetMainChildCount(), s.fonts.GetMainChildCount(), s.fills.GetMainChildCount(),
				s.borders.GetMainChildCount(), s.cellStyleXfs.GetMainChildCount(), s.cellXfs.GetMainChildCount(),
				s.cellStyles.GetMainChildCount(), s.dxfs.GetMainChildCount()
			};
		}

		[Fact]
		public void ModifiedPartIsWrittenBackWithItsListsInOrder()
		{
			XlsxStyles styles = Read(Encoding.UTF8.GetBytes(StylesXml));
			XmlsEntry entry = styles.xmlsEntry;
			// Without SetModify the part is not rewritten and no temporary file is made, as the
			// last test shows.
			styles.styleSheet.SetModify();

			Assert.True(styles.SetElementData(entry, entry.xlsxXml, entry.xlsxXml.namespaceURI));
			byte[] written = File.ReadAllBytes(entry.xlsxXml.temporaryFile.GetFileName());
			// The written bytes are already in memory, so the temporary file can be disposed
			// before they are parsed again.
			entry.xlsxXml.temporaryFile.Dispose();

			CT_styleSheet again = Read(written).styleSheet;
			// These are the same counts as the source, for example two fonts and three cellXfs, so
			// nothing was dropped or doubled.
			Assert.Equal(new[] { 1, 2, 2, 1, 1, 3, 1, 1 }, Counts(again));
			Assert.Equal("Arial", ((CT_font)again.fonts.mainNodeList[1]).name.val.value);
			// The third xf keeps its alignment child through the rewrite.
			Assert.NotNull(((CT_xf)again.cellXfs.mainNodeList[2]).xfKey.alignment);
		}

		[Fact]
		public void SearchFindsTheIndexOfAnEqualKey()
		{
			CT_styleSheet sheet = Read(Encoding.UTF8.GetBytes(StylesXml)).styleSheet;
			// The key has no bold and no color, so it matches only the first font; its attributes
			// are compared, which is why changing sz to 12 gives -1.
			FontKey calibri = new FontKey { name = "Calibri", attr = new FontAttr { sz = 11, family = "2", scheme = "minor" } };

			Assert.Equal(0, sheet.fonts.SearchFontNo(calibri));
			calibri.attr.sz = 12;
			Assert.Equal(-1, sheet.fonts.SearchFontNo(calibri));
			// The result is the position in numFmts, 0, not the id 164.
			Assert.Equal(0, sheet.numFmts.SearchNumFmtNo(new NumFmtKey { numFmtId = 164 }));
			Assert.Equal(-1, sheet.numFmts.SearchNumFmtNo(new NumFmtKey { numFmtId = 165 }));
		}

		[Fact]
		public void UntouchedPartWithBytesIsNotRewritten()
		{
			XlsxStyles styles = Read(Encoding.UTF8.GetBytes(StylesXml));
			XmlsEntry entry = styles.xmlsEntry;

			// An unmodified part that came with bytes still returns true but leaves temporaryFile
			// null, so nothing was rewritten.
			Assert.True(styles.SetElementData(entry, entry.xlsxXml, entry.xlsxXml.namespaceURI));
			Assert.Null(entry.xlsxXml.temporaryFile);
		}
	}
}
