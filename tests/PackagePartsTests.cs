/*
 * Round-trips the package's bookkeeping parts. Content types and relationships are parsed from
 * literal XML, changed in memory, written through an XmlsEntry to its temporary file and parsed
 * again. Each write test first checks that the change set modify before SetElementData writes the
 * part. Shared strings are read and then queried through a book.
 */
using System.IO;
using System.Text;
using System.Xml;
using JalvoRia.Xlsx;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
	public class PackagePartsTests
	{
		private const string OfficeRel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";

		/// <summary>
		/// Positions the reader on the root element, so callers can take the part's namespace from
		/// NamespaceURI and the CT_ constructors start on the root; whitespace nodes are skipped.
		/// </summary>
		private static XmlReader Reader(byte[] data)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreWhitespace = true;
			XmlReader reader = XmlReader.Create(new MemoryStream(data), settings);
			reader.MoveToContent();
			return reader;
		}
		private static XmlReader Reader(string xml)
		{
			return Reader(Encoding.UTF8.GetBytes(xml));
		}
		/// <summary>
		/// Bytes that SetElementData wrote to the entry's temporary file, so this is only read
		/// after a successful write.
		/// </summary>
		private static byte[] Written(XmlsEntry entry)
		{
			return File.ReadAllBytes(entry.xlsxXml.temporaryFile.GetFileName());
		}

		[Fact]
		public void ContentTypesKeepDefaultsAndOverridesThroughWriteAndRead()
		{
			XmlReader reader = Reader("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
				+ "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
				+ "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
				+ "<Default Extension=\"xml\" ContentType=\"application/xml\"/></Types>");
			string ns = reader.NamespaceURI;
			CT_Types types = new CT_Types(reader, null);
			// An extension that is already listed keeps its first content type: "xml" stays
			// application/xml in the output, and modify stays false.
			types.CreateDefault("xml", "text/plain", true);
			Assert.False(types.modify);
			types.CreateDefault("png", "image/png", false);
			// The suffix is appended to the officedocument content-type prefix, giving the full
			// worksheet type checked below.
			types.CreateOverrideOfficedocument("/xl/worksheets/sheet1.xml", ".spreadsheetml.worksheet+xml");
			Assert.True(types.modify);

			using (XmlsEntry entry = new XmlsEntry())
			{
				Assert.True(types.SetElementData(entry, entry.xlsxXml, ns));
				CT_Types back = new CT_Types(Reader(Written(entry)), null);

				// Extension and content-type pairs in written order: the two read Defaults, then
				// the new png last, while the Overrides go to mainNodeList instead.
				string[] defaults = { "rels", "application/vnd.openxmlformats-package.relationships+xml", "xml", "application/xml", "png", "image/png" };
				Assert.Equal(3, back.childNodeList.Count);
				for (int i = 0; i < 3; i++)
				{
					CT_Default d = (CT_Default)back.childNodeList[i].customClass;
					Assert.Equal(defaults[2 * i], d.extension.value);
					Assert.Equal(defaults[2 * i + 1], d.contentType.value);
				}
				Assert.Equal(2, back.GetMainChildCount());
				// Package entry names come without the leading "/".
				int childNo = -1;
				// The new sheet Override follows the workbook one, so its child number is 1.
				CT_Override sheet = back.SearchOverrideName("xl/worksheets/sheet1.xml", ref childNo);
				Assert.Equal(1, childNo);
				Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml", sheet.contentType.value);
				Assert.Equal("/xl/workbook.xml", ((CT_Override)back.mainNodeList[0]).partName.value);
			}
		}

		[Fact]
		public void NewRelationshipTakesNextIdAndSurvivesWriteAndRead()
		{
			XmlReader reader = Reader("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
				+ "<Relationship Id=\"rId2\" Type=\"" + OfficeRel + "hyperlink\" Target=\"http://example.com/\" TargetMode=\"External\"/>"
				+ "<Relationship Id=\"R9\" Type=\"" + OfficeRel + "theme\" Target=\"theme/theme1.xml\"/>"
				+ "<Relationship Id=\"rId1\" Type=\"" + OfficeRel + "styles\" Target=\"styles.xml\"/></Relationships>");
			string ns = reader.NamespaceURI;
			CT_Relationships relationships = new CT_Relationships(reader, null);
			// With rId1, rId2 and R9 present, the new Id is rId3, one past the highest rId number;
			// R9 does not raise it.
			CT_Relationship created = relationships.CreateRelationship("worksheet", "worksheets/sheet1.xml", OfficeRel);
			Assert.Equal("rId3", created.Id.value);
			Assert.True(relationships.modify);

			using (XmlsEntry entry = new XmlsEntry())
			{
				Assert.True(relationships.SetElementData(entry, entry.xlsxXml, ns));
				CT_Relationships back = new CT_Relationships(Reader(Written(entry)), null);
				Assert.Equal(4, back.GetMainChildCount());
				// The created relationship is written after the three read ones, at index 3.
				CT_Relationship sheet = (CT_Relationship)back.mainNodeList[3];
				Assert.Equal("rId3", sheet.Id.value);
				Assert.Equal(OfficeRel + "worksheet", sheet.Type.value);
				Assert.Equal("worksheets/sheet1.xml", sheet.Target.value);
				// TargetMode is checked on the raw text, so the hyperlink's External mode must
				// survive the rewrite.
				Assert.Contains("TargetMode=\"External\"", Encoding.UTF8.GetString(Written(entry)));
			}
		}

		[Fact]
		public void SharedStringsGivePlainAndRichText()
		{
			XlsxSharedStrings sharedStrings = new XlsxSharedStrings(Reader(
				"<sst xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" count=\"2\" uniqueCount=\"2\">"
				+ "<si><t>plain</t></si>"
				+ "<si><r><t>a</t></r><r><rPr><b/></rPr><t>b</t></r><rPh sb=\"0\" eb=\"1\"><t>x</t></rPh></si></sst>"));
			using (XlsxBookData bookData = new XlsxBookData())
			{
				// The strings are handed to the book directly; no package is loaded.
				bookData.xlsxSharedStrings = sharedStrings;
				Assert.Equal(2, bookData.GetSharedStringCount());
				Assert.Equal("plain", bookData.GetSharedString(0));
				// Rich text joins the text of its runs, a and b, and leaves out the phonetic rPh
				// text x.
				Assert.Equal("ab", bookData.GetSharedString(1));
			}
		}
	}
}
