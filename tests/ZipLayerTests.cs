/*
 * Exercises XlsxZip at the archive level. Entries are appended with a chosen compression method,
 * saved to a temporary folder and loaded into a new XlsxZip, which the caller disposes. The tests
 * also cover serial numbering of entry names, the Serializer file round trip and refusing a file
 * that is no ZIP. Each test gets its own folder, which Dispose removes with its contents.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using JalvoRia.Xlsx;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
	public class ZipLayerTests : IDisposable
	{
		/// <summary>
		/// A new GUID for each test class instance keeps tests from sharing files.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "ziplayer" + Guid.NewGuid().ToString("N"));

		public ZipLayerTests()
		{
			Directory.CreateDirectory(folder);
		}
		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Small, well-formed XML whose size grows with repeat; its repeated content compresses
		/// well.
		/// </summary>
		private static byte[] Text(int repeat)
		{
			return Encoding.UTF8.GetBytes("<a>" + String.Concat(Enumerable.Repeat("<b>cell</b>", repeat)) + "</a>");
		}
		/// <summary>
		/// Method 8 is deflate and 0 is stored. The first zip is disposed once it is saved, and the
		/// loaded one goes to the caller.
		/// </summary>
		private XlsxZip SaveAndLoad(params (string name, byte[] data, uint method)[] entries)
		{
			using (XlsxZip zip = new XlsxZip())
			{
				foreach (var entry in entries)
				{
					zip.AppendBinaryEntry(entry.name, entry.data, (uint)entry.data.Length).fileInfo.compression_method = entry.method;
				}
				Assert.True(zip.SaveXmlx(Path.Combine(folder, "book.xlsx")));
			}
			XlsxZip back = new XlsxZip();
			Assert.True(back.LoadXmlx(Path.Combine(folder, "book.xlsx"), null));
			return back;
		}

		[Fact]
		public void EntriesKeepNameBytesAndMethodThroughSaveAndLoad()
		{
			// Seeded random bytes hardly compress, giving a large stored entry.
			byte[] image = new byte[40000];
			new Random(7).NextBytes(image);
			var entries = new[] {
				("[Content_Types].xml", Text(300), 8u),
				("xl/media/image1.png", image, 0u),
				("xl/stored.bin", Text(50), 0u),
			};
			using (XlsxZip back = SaveAndLoad(entries))
			{
				// Loading keeps the saved order of the entries.
				Assert.Equal(entries.Select(e => e.Item1), back.xmlsEntry.Select(e => e.fullName));
				foreach (var (name, data, method) in entries)
				{
					XmlsEntry entry = back.Search(null, name);
					Assert.Equal(data, entry.fileData);
					Assert.Equal(method, entry.fileInfo.compression_method);
				}
			}
		}

		[Fact]
		public void CalcChainIsLeftOutOnReading()
		{
			// The calcChain part is dropped on load while the other entry stays.
			using (XlsxZip back = SaveAndLoad(("xl/calcChain.xml", Text(5), 8u), ("xl/other.bin", Text(5), 8u)))
			{
				Assert.Equal(new[] { "xl/other.bin" }, back.xmlsEntry.Select(e => e.fullName));
			}
		}

		[Fact]
		public void NextSerialFollowsTheHighestNumberedEntry()
		{
			using (XlsxZip zip = new XlsxZip())
			{
				// Neither the empty name nor image1 raises the serial; image3 is the highest, so
				// the next serial is 4.
				zip.AppendBinaryEntry("", Text(1), 0);
				zip.AppendBinaryEntry("xl/media/image3.png", Text(1), 0);
				zip.AppendBinaryEntry("xl/media/image1.png", Text(1), 0);
				Assert.Equal(4, zip.GetNextSerial("xl/media/image"));
			}
		}

		[Fact]
		public void SerializedRecordsLoadBackWithAnEmptyOne()
		{
			string name = Path.Combine(folder, "records.bin");
			using (Serializer saved = new Serializer())
			{
				saved.Backup(1, 0, "", -1);
				saved.Backup(2, 0, "text", -1);
				Assert.Equal(0, saved.SaveFile(name));
			}
			using (Serializer loaded = new Serializer())
			{
				Assert.Equal(0, loaded.LoadFile(name));
				// SaveFile and LoadFile both return 0 here. The empty string gives a record of
				// length 0, and "text" gives one of length 8.
				Assert.Equal(new[] { 0, 8 }, loaded.serializeTable.Select(r => r.hdr.len));
			}
		}

		[Fact]
		public void FileThatIsNoZipIsRefused()
		{
			string name = Path.Combine(folder, "plain.xlsx");
			File.WriteAllText(name, "this is no zip archive");
			using (XlsxZip zip = new XlsxZip())
			{
				Assert.False(zip.LoadXmlx(name, null));
			}
		}
	}
}
