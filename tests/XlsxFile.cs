/*
 * Inspects saved packages with ZipArchive and XDocument rather than the library's own reader. Each
 * reading method opens the archive afresh and closes it before returning, so the returned
 * documents and lists no longer depend on the file. WriteTemplate goes the other way, writing one
 * UTF-8 entry per part into a new archive.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace JalvoRia.ExcelCreator.Tests
{
	/// <summary>
	/// Reads a saved workbook back as a reader of the file would: its parts and the cells of a
	/// sheet. Also writes small template packages for the tests that open one.
	/// </summary>
	internal static class XlsxFile
	{
		/// <summary>
		/// The transitional main namespace, used for the template workbook; Cells and Value take
		/// the namespace from the part instead.
		/// </summary>
		internal static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

		/// <summary>
		/// Returns null when the package has no such entry; the part is fully loaded before the
		/// archive closes.
		/// </summary>
		internal static XDocument Part(string fileName, string partName)
		{
			using (ZipArchive zip = ZipFile.OpenRead(fileName))
			{
				ZipArchiveEntry entry = zip.GetEntry(partName);
				if (entry == null) return null;
				using (Stream stream = entry.Open())
				{
					return XDocument.Load(stream);
				}
			}
		}

		/// <summary>
		/// Returns the entry's decompressed content, copied out before the archive is closed.
		/// </summary>
		internal static byte[] Bytes(string fileName, string partName)
		{
			using (ZipArchive zip = ZipFile.OpenRead(fileName))
			using (MemoryStream copy = new MemoryStream())
			{
				zip.GetEntry(partName).Open().CopyTo(copy);
				return copy.ToArray();
			}
		}

		/// <summary>
		/// Full entry names, in the archive's order.
		/// </summary>
		internal static List<string> Names(string fileName)
		{
			using (ZipArchive zip = ZipFile.OpenRead(fileName))
			{
				return zip.Entries.Select(e => e.FullName).ToList();
			}
		}

		/// <summary>The c elements of a worksheet part by their r attribute.</summary>
		internal static Dictionary<string, XElement> Cells(string fileName, string sheetPart)
		{
			XDocument sheet = Part(fileName, sheetPart);
			// Only c elements under sheetData are taken; a cell without r, or a repeated r, makes
			// ToDictionary throw.
			return sheet.Root.Element(sheet.Root.Name.Namespace + "sheetData").Descendants(sheet.Root.Name.Namespace + "c")
				.ToDictionary(c => (string)c.Attribute("r"));
		}

		internal static string Value(XElement cell)
		{
			// Returns null when the cell has no v child, as for a cell that holds only a style.
			return (string)cell.Element(cell.Name.Namespace + "v");
		}

		/// <summary>
		/// A workbook with one sheet whose part is sheetXml and whose styles are stylesXml.
		/// </summary>
		internal static void WriteTemplate(string fileName, string sheetXml, string stylesXml)
		{
			// The declaration is prepended to every part, so sheetXml and stylesXml are passed
			// without an XML declaration of their own.
			const string head = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";
			const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
			// The sheet is rId1 and the styles are rId2 in the workbook's relationships; the
			// package root points at the workbook with its own rId1.
			Dictionary<string, string> parts = new Dictionary<string, string>
			{
				["[Content_Types].xml"] = head + "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
					+ "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
					+ "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
					+ "<Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/>"
					+ "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
				["_rels/.rels"] = head + "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
					+ "<Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
				["xl/workbook.xml"] = head + "<workbook xmlns=\"" + Main.NamespaceName + "\" xmlns:r=\"" + rel + "\">"
					+ "<sheets><sheet name=\"Data\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
				["xl/_rels/workbook.xml.rels"] = head + "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
					+ "<Relationship Id=\"rId1\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/>"
					+ "<Relationship Id=\"rId2\" Type=\"" + rel + "/styles\" Target=\"styles.xml\"/></Relationships>",
				["xl/styles.xml"] = head + stylesXml,
				["xl/worksheets/sheet1.xml"] = head + sheetXml,
			};
			// Create mode needs a file that does not exist yet; each part is written UTF-8 encoded
			// under its key.
			using (ZipArchive zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
			{
				foreach (KeyValuePair<string, string> part in parts)
				{
					using (Stream stream = zip.CreateEntry(part.Key).Open())
					{
						byte[] data = Encoding.UTF8.GetBytes(part.Value);
						stream.Write(data, 0, data.Length);
					}
				}
			}
		}
	}
}
