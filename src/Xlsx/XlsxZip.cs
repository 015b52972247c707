/*
 * Keeps an xlsx package as a list of XmlsEntry objects, one per zip member. LoadXmlx can first
 * decrypt a password-protected file into a temporary file. It then unzips each member into a byte
 * array, skipping calcChain.xml, and attaches XML readers to the parts that are parsed later;
 * worksheets also get their first search file. CreateXmlx seeds a new package from XlsxInitial
 * templates, AppendBinaryEntry and CopyEntry add members, and SaveXmlx writes them all to a new
 * zip. Each new entry copies temporaryPath and writeBlock, so set both before loading or
 * appending.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using JalvoRia.Compression.Libs.zlib;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;

namespace JalvoRia.Xlsx
{
	internal class XlsxZip : XlsxDisposable
	{
		private const int					ZIP_IO_BUFFER_SIZE = 16384;
		internal string						temporaryPath;
		private Compression.Libs.zlib.unz_global_info		globalInfo;
		/// <summary>
		/// The order of this list is the order in which SaveXmlx writes the members; new entries
		/// are appended at the end.
		/// </summary>
		internal List<XmlsEntry>			xmlsEntry = new List<XmlsEntry>();
		/// <summary>
		/// Divides WriteMode.Full to size each worksheet's searchStream array: Normal gives 1048576
		/// / 1024 = 1024 slots, Small gives 4096 and Full gives 1.
		/// </summary>
		internal int						writeBlock = (int)WriteMode.Normal;

		// LoadXmlx reads the header through shift_jis, which .NET only knows once the code pages are registered
		static XlsxZip()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}
		public XlsxZip()
		{
		}
		/// <summary>
		/// The loop counts i down but indexes entryCount - i, so entries are disposed front to back
		/// (a count of 3 gives indices 0, 1, 2); the list is then set to null, so members that use
		/// it fail after disposal.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( !disposed ){
				if( disposing ){
					for( int i = xmlsEntry.Count, entryCount = i; i > 0; i-- ){
						xmlsEntry[entryCount - i].Dispose();
					}
					xmlsEntry.Clear();
					xmlsEntry = null;
				}
				disposed = true;
			}
		}
		/// <summary>
		/// Returns false only when the file can't be read, decryption fails or the zip can't be
		/// opened; a member that fails to extract is dropped silently and loading goes on.
		/// </summary>
		internal bool LoadXmlx(string fileName, string password)
		{
			xmlsEntry.Clear();
			GC.Collect();

			// Created before the password branch so every later exit can dispose it, whether or
			// not decryption used it.
			TemporaryFile tempFile = new TemporaryFile(temporaryPath);

			// ファイルの復号化
			if (password != null && password.Length > 0)
			{
				Byte[] header = new Byte[2];
				try
				{
					using (FileStream inFile = new FileStream(fileName, FileMode.Open, FileAccess.Read))
					{
						if (inFile.Length <= 2)
						{
							return false;
						}
						inFile.Read(header, 0, 2);
					}
				}
				catch (Exception ex)
				{
					return false;
				}

				// The first two bytes, read through shift_jis, are compared with a fixed
				// two-character marker; only a match sends the file through Crypt, otherwise it is
				// unzipped as it is even though a password was given.
				if (String.Compare(System.Text.Encoding.GetEncoding("shift_jis").GetString(header), "ﾐﾏ") == 0)
				{
					Crypt crypt = new Crypt();
					// Create then Close leaves an existing, named file that DecryptToPackage fills
					// by path.
					tempFile.Create(false);
					tempFile.Close();

					if (crypt.DecryptToPackage(fileName, tempFile.GetFileName(), password))
					{
						fileName = tempFile.GetFileName();
						tempFile.Close();
					}
					else
					{
						tempFile.Dispose();
						return false;
					}
				}
			}

			// メモリストリームへ解凍
			UnZip unZip = new UnZip();
			if (unZip.unzOpen(fileName) == false)
			{
				tempFile.Dispose();
				return false;
			}

			// entry総数を取得する
			if (unZip.unzGetGlobalInfo(ref globalInfo) != Compression.Libs.zlib.zlib_h.UNZ_OK)
			{
				globalInfo = new unz_global_info();
			}

			// The first member is read before any advance; continue jumps to the unzGoToNextFile
			// test, so skipped members still move the cursor on. A failing info read ends the loop
			// early, and LoadXmlx still returns true.
			do
			{
				string szFileName = "";
				string szComment = "";
				unz_file_info fileInfo = new unz_file_info();

				if (unZip.unzGetCurrentFileInfo(ref fileInfo, ref szFileName, 512, null, 0, ref szComment, 0) != Compression.Libs.zlib.zlib_h.UNZ_OK)
				{
					break;
				}

				// エントリの生成
				XmlsEntry entry = new XmlsEntry();
				entry.fullName = szFileName;
				entry.fileInfo = fileInfo;
				entry.xlsxXml.namespaceURI	= null;
				entry.fileDataSize			= fileInfo.uncompressed_size;
				entry.fileData				= new byte[entry.fileDataSize];

				//fileNameを生成する
				int pathPos = 0;
				// Keeps the text after the last '/': in xl/worksheets/sheet1.xml the last slash is
				// at index 13, so fileName becomes sheet1.xml.
				for (int i = 0; i < szFileName.Length; i++)
				{
					if (szFileName[i] == '/')
					{
						pathPos = i + 1;
					}
				}
				entry.fileName = szFileName.Substring(pathPos);

				// 計算チェーンは読み込まない
				if (entry.fileName == null || entry.fileName.Length <= 0 ||
					String.Compare(entry.fileName, 0, "calcChain.xml", 0, 13, true) == 0)
				{
					continue;
				}

				// 展開する
				if (ExportToMemory(unZip, entry.fileData, entry.fileDataSize) == false)
				{
					continue;
				}

				// 展開したファイルを解析する
				int strLength = szFileName.Length;
				string strEx = (strLength < 5) ? null : szFileName.Substring(strLength - 5);

				if ((strEx != null && (String.Compare(strEx, 1, ".xml", 0, 4) == 0 || String.Compare(strEx, 0, ".rels", 0, 5) == 0)) || String.Compare(strEx, 1, ".vml", 0, 4) == 0)
				{
					// These are prefix tests, so sheet also catches names such as sheet1.xml.rels;
					// parts outside this set, such as styles.xml, keep only their raw bytes and
					// get no reader.
					if (String.Compare(entry.fileName, 0, "[Content_Types]", 0, 15) == 0 ||
						String.Compare(entry.fileName, 0, "app.xml", 0, 7) == 0 ||
						String.Compare(entry.fileName, 0, "workbook.xml", 0, 12) == 0 ||
						String.Compare(entry.fileName, 0, "theme1", 0, 6) == 0 ||
						String.Compare(entry.fileName, 0, "sharedStrings", 0, 13) == 0 ||
						String.Compare(entry.fileName, 0, "sheet", 0, 5) == 0)
					{
						XmlReaderSettings readerSettings = new XmlReaderSettings();
						readerSettings.IgnoreComments = true;
						readerSettings.IgnoreProcessingInstructions = true;
						readerSettings.IgnoreWhitespace = true;
						entry.xlsxXml.reader = XmlReader.Create(new MemoryStream(entry.fileData), readerSettings);
						entry.xlsxXml.Attach();
						entry.xlsxXml.namespaceURI = entry.xlsxXml.reader.NamespaceURI;
						// Search streams go only to .xml files under xl/worksheets/, so a
						// worksheet .rels part matched above gets a reader but no streams.
						if (String.Compare(entry.fileName, 0, "sheet", 0, 5) == 0 && entry.fileName.EndsWith(".xml") && szFileName.StartsWith("xl/worksheets/"))
						{
							int ex = entry.fileName.Length;
							if (String.Compare(entry.fileName, ex - 4, ".xml", 0, 4) == 0)
							{
								// シートの場合は、検索ストリームリストと初期ファイルストリームの生成を行う
								entry.searchStream = new TemporaryFile[(Int32)WriteMode.Full / writeBlock];
								entry.searchStream[0] = new TemporaryFile(temporaryPath);
								entry.searchStream[0].Create(false);
							}
						}
					}
				}
				entry.temporaryPath		= temporaryPath;
				entry.writeBlock		= writeBlock;
				xmlsEntry.Add(entry);
			} while (unZip.unzGoToNextFile() != Compression.Libs.zlib.zlib_h.UNZ_END_OF_LIST_OF_FILE);
			unZip.unzClose();

			unZip = null;
			tempFile.Dispose();

			return true;
		}
		/// <summary>
		/// Returns false and closes the zip at the first member that fails. Each member reuses the
		/// compression method read at load time, or Z_DEFLATED for entries built in memory, which
		/// the XmlsEntry constructor sets.
		/// </summary>
		internal bool SaveXmlx(string fileName)
		{
			Zip zip = new Zip();
			if (zip.zipOpen(fileName, 0) == false)
			{
				return false;
			}

			for( int i = xmlsEntry.Count, cnt = 0; i > 0; cnt++, i--){
				if( xmlsEntry[cnt].xlsxXml.temporaryFile != null){
					if (ZipAppendFromFile(zip, (int)xmlsEntry[cnt].fileInfo.compression_method, xmlsEntry[cnt].fullName, xmlsEntry[cnt].xlsxXml.temporaryFile.GetFileName()) == false)
					{
						zip.zipClose(null);
						return false;
					}
				}else{
					// VMLへ文書転写の場合、VMLの予約文書に改行コードを入れて保存する
					if (String.Compare(xmlsEntry[cnt].fileName, 0, "vmlDrawing", 0, 10) == 0 && xmlsEntry[cnt].fileName.EndsWith(".vml") && xmlsEntry[cnt].fullName.StartsWith("xl/drawings/"))
					{
						StringBuilder sb = new StringBuilder(Encoding.UTF8.GetString(xmlsEntry[cnt].fileData));
						sb.Replace("&lt;br&gt;", "<br>");
						xmlsEntry[cnt].fileData = Encoding.UTF8.GetBytes(sb.ToString());
						xmlsEntry[cnt].fileDataSize = (uint)xmlsEntry[cnt].fileData.Length;
					}
					if (ZipAppendFromMemory(zip, (int)xmlsEntry[cnt].fileInfo.compression_method, xmlsEntry[cnt].fullName, xmlsEntry[cnt].fileData, xmlsEntry[cnt].fileDataSize) == false)
					{
						zip.zipClose(null);
						return false;
					}
				}
			}
			if (zip.zipClose(null) != Compression.Libs.zlib.zlib_h.ZIP_OK)
			{
				return false;
			}
			zip = null;
			GC.Collect();

			return true;
		}
		internal bool CreateXmlx()
		{
			return CreateXmlx( 2007 );
		}
		/// <summary>
		/// version is cast to xlsxVersion for the templates that vary by it. All eight parts get
		/// readers; those passed true also keep their bytes in fileData, while the others, the
		/// three-argument call included, keep only the reader.
		/// </summary>
		internal bool CreateXmlx( int version )
		{
			AppendXmlsEntry("[Content_Types].xml", null, XlsxInitial.Content_Types);
			AppendXmlsEntry("_rels/.rels", null, XlsxInitial.RootRelationships((xlsxVersion)version), true);
			AppendXmlsEntry("docProps/app.xml", null, XlsxInitial.app((xlsxVersion)version), true);
			AppendXmlsEntry("docProps/core.xml", null, XlsxInitial.core, true);
			AppendXmlsEntry("xl/styles.xml", null, XlsxInitial.styles((xlsxVersion)version), false);
			AppendXmlsEntry("xl/workbook.xml", null, XlsxInitial.workbook((xlsxVersion)version), false);
			AppendXmlsEntry("xl/_rels/workbook.xml.rels", null, XlsxInitial.Relationships, false);
			AppendXmlsEntry("xl/theme/theme1.xml", null, XlsxInitial.theme((xlsxVersion)version), true);

			return true;
		}
		internal XmlsEntry AppendXmlsEntry(string name, string namespaceURI, string docData)
		{
			return AppendXmlsEntry(name, namespaceURI, docData, false);
		}
		/// <summary>
		/// With setData false, fileData is set to null after the reader is built, but the reader's
		/// MemoryStream still wraps the same array, so parsing is unaffected. Unlike LoadXmlx, any
		/// sheet*.xml name gets search streams, whatever its folder.
		/// </summary>
		internal XmlsEntry AppendXmlsEntry(string name, string namespaceURI, string docData, bool setData)
		{
			XmlsEntry xmlsEntry = new XmlsEntry();
			xmlsEntry.fullName = name;

			int pathPos = 0;
			int i;
			for (i = 0; i < name.Length; i++)
			{
				if (name[i] == '/')
				{
					pathPos = i + 1;
				}
			}
			xmlsEntry.fileName = name.Substring(pathPos);
			xmlsEntry.xlsxXml.namespaceURI = namespaceURI;
			xmlsEntry.fileData = Encoding.UTF8.GetBytes(docData);
			xmlsEntry.fileDataSize = (uint)xmlsEntry.fileData.Length;
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.IgnoreComments = true;
			readerSettings.IgnoreProcessingInstructions = true;
			readerSettings.IgnoreWhitespace = true;
			xmlsEntry.xlsxXml.reader = XmlReader.Create(new MemoryStream(xmlsEntry.fileData), readerSettings);
			xmlsEntry.xlsxXml.Attach();
			xmlsEntry.xlsxXml.namespaceURI = xmlsEntry.xlsxXml.reader.NamespaceURI;
			if (String.Compare(xmlsEntry.fileName, 0, "sheet", 0, 5) == 0 && xmlsEntry.fileName.EndsWith(".xml"))
			{
				xmlsEntry.searchStream = new TemporaryFile[(Int32)WriteMode.Full / writeBlock];
				xmlsEntry.searchStream[0] = new TemporaryFile(temporaryPath);
				xmlsEntry.searchStream[0].Create(false);
			}
			if (setData == false)
			{
				xmlsEntry.fileData = null;
				xmlsEntry.fileDataSize = 0;
			}
			xmlsEntry.temporaryPath = temporaryPath;
			xmlsEntry.writeBlock = writeBlock;
			this.xmlsEntry.Add(xmlsEntry);

			return xmlsEntry;
		}
		/// <summary>
		/// Copies the first size bytes of data into a new array and attaches no reader; Array.Copy
		/// throws if data is shorter than size.
		/// </summary>
		internal XmlsEntry AppendBinaryEntry(string name, Byte[] data, uint size)
		{
			XmlsEntry xmlsEntry = new XmlsEntry();
			xmlsEntry.fullName = name;

			int pathPos = 0;
			for (int i = 0; i < name.Length; i++)
			{
				if (name[i] == '/')
				{
					pathPos = i + 1;
				}
			}
			xmlsEntry.fileName = name.Substring(pathPos);
			xmlsEntry.fileDataSize = size;
			xmlsEntry.fileData = new byte[xmlsEntry.fileDataSize];
			Array.Copy(data, xmlsEntry.fileData, xmlsEntry.fileDataSize);
			xmlsEntry.temporaryPath = temporaryPath;
			xmlsEntry.writeBlock = writeBlock;
			this.xmlsEntry.Add(xmlsEntry);

			return xmlsEntry;
		}
		/// <summary>
		/// The source's fileName decides the path, not the new name: a source that has data and is
		/// neither .xml nor .vml is copied byte for byte. Otherwise namespaceURI and isStrict carry
		/// over, and a reader is attached only when the source has data.
		/// </summary>
		internal XmlsEntry CopyEntry(string name, XmlsEntry sourceXmlsEntry)
		{
			if (sourceXmlsEntry.fileData != null &&
				sourceXmlsEntry.fileName.EndsWith(".xml") == false && sourceXmlsEntry.fileName.EndsWith(".vml") == false)
			{
				return AppendBinaryEntry(name, sourceXmlsEntry.fileData, sourceXmlsEntry.fileDataSize);
			}
			else
			{
				XmlsEntry xmlsEntry = new XmlsEntry();
				xmlsEntry.fullName = name;
				int pathPos = 0;
				for (int i = 0; i < name.Length; i++)
				{
					if (name[i] == '/')
					{
						pathPos = i + 1;
					}
				}
				xmlsEntry.fileName = name.Substring(pathPos);
				xmlsEntry.xlsxXml.namespaceURI = sourceXmlsEntry.xlsxXml.namespaceURI;
				xmlsEntry.xlsxXml.isStrict = sourceXmlsEntry.xlsxXml.isStrict;
				if (sourceXmlsEntry.fileData != null)
				{
					xmlsEntry.fileDataSize = sourceXmlsEntry.fileDataSize;
					xmlsEntry.fileData = new byte[xmlsEntry.fileDataSize];
					Array.Copy(sourceXmlsEntry.fileData, xmlsEntry.fileData, xmlsEntry.fileDataSize);
					XmlReaderSettings readerSettings = new XmlReaderSettings();
					readerSettings.IgnoreComments = true;
					readerSettings.IgnoreProcessingInstructions = true;
					readerSettings.IgnoreWhitespace = true;
					xmlsEntry.xlsxXml.reader = XmlReader.Create(new MemoryStream(xmlsEntry.fileData), readerSettings);
					xmlsEntry.xlsxXml.Attach();
					xmlsEntry.xlsxXml.namespaceURI = xmlsEntry.xlsxXml.reader.NamespaceURI;
					if (String.Compare(xmlsEntry.fileName, 0, "sheet", 0, 5) == 0 && xmlsEntry.fileName.EndsWith(".xml"))
					{
						xmlsEntry.searchStream = new TemporaryFile[(Int32)WriteMode.Full / writeBlock];
						xmlsEntry.searchStream[0] = new TemporaryFile(temporaryPath);
						xmlsEntry.searchStream[0].Create(false);
					}
				}
				xmlsEntry.temporaryPath				= temporaryPath;
				xmlsEntry.writeBlock				= writeBlock;
				this.xmlsEntry.Add(xmlsEntry);

				return xmlsEntry;
			}
		}
		/// <summary>
		/// Matches the joined path, with a null prefix read as empty, case-sensitively under the
		/// current culture, and returns the first hit in list order or null.
		/// </summary>
		internal XmlsEntry Search(string prefix, string name)
		{
			string fullName = String.Format("{0}{1}", prefix != null ? prefix : "", name);
			for (int i = 0; i < xmlsEntry.Count; i++)
			{
				if (xmlsEntry[i].fullName.Length > 0 && String.Compare(fullName, xmlsEntry[i].fullName) == 0)
				{
					return xmlsEntry[i];
				}
			}

			return null;
		}
		/// <summary>
		/// Takes entries whose fullName starts with filePath, parses the rest with Tools.wtoi and
		/// returns the largest result plus one, or 1 with no match. If the suffixes of sheet1.xml
		/// and sheet3.xml parse as 1 and 3, it returns 4.
		/// </summary>
		internal int GetNextSerial(string filePath)
		{
			int nextSerial = 0;
			int nEntry = xmlsEntry.Count;
			int startLength = filePath.Length;
			for (int i = 0; i < nEntry; i++)
			{
				XmlsEntry entry = xmlsEntry[i];
				if (entry.fullName.Length > 0 && String.Compare(entry.fullName, 0, filePath, 0, startLength, false) == 0 )
				{
					int serial = Tools.wtoi(entry.fullName.Substring(startLength));
					if (serial > nextSerial)
					{
						nextSerial = serial;
					}
				}
			}

			return nextSerial + 1;
		}
		/// <summary>
		/// Compares references, removes only the first match and does not dispose the removed
		/// entry.
		/// </summary>
		internal bool Remove(XmlsEntry removeXmlsEntry)
		{
			for (int i = 0; i < xmlsEntry.Count; i++)
			{
				if (xmlsEntry[i] == removeXmlsEntry)
				{
					xmlsEntry.RemoveAt(i);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The current member is closed whether or not the read succeeded; success needs exactly
		/// fileSize bytes read.
		/// </summary>
		private bool ExportToMemory(UnZip unZip, Byte[] data, uint fileSize)
		{
			// オープン
			if (unZip.unzOpenCurrentFile() != Compression.Libs.zlib.zlib_h.UNZ_OK)
			{
				return false;
			}

			// 読み出し
			int errzip = unZip.unzReadCurrentFile(ref data, fileSize);

			// 展開ストリームをクローズする
			unZip.unzCloseCurrentFile();

			// 展開に失敗したら終了
			if (errzip != fileSize)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Packs the file's creation time into a DOS date and time. The time sits in the low 16
		/// bits as hour &lt;&lt; 11, minute &lt;&lt; 5 and seconds / 2, with odd seconds rounded
		/// up. The date sits in the high 16 bits as year - 1980 &lt;&lt; 9, month &lt;&lt; 5 and
		/// day. For 10:30:45 the time half is 10 &lt;&lt; 11 | 30 &lt;&lt; 5 | 23 = 0x53D7.
		/// </summary>
		private bool SetTimeStamp(string fileName, ref uint dt)
		{
			//タイムスタンプを取得する
			FileInfo fi = new FileInfo(fileName);
			if (fi.Exists == false)
			{
				return false;
			}
			// DateTimeの取得
			DateTime lpDate = fi.CreationTime; 

			// Dateフォーマット
			ushort nDate = 0;
			nDate |= (ushort)(lpDate.Day & 0x1F);
			nDate |= (ushort)((lpDate.Month << 5) & 480);
			nDate |= (ushort)(((lpDate.Year - 1980) & 127) << 9);

			// Timeフォーマット
			ushort nTime = 0;
			if (lpDate.Second % 2 == 0)
			{
				nTime |= (ushort)((lpDate.Second / 2) & 0x1F);
			}
			else
			{
				nTime |= (ushort)(((lpDate.Second / 2) + 1) & 0x1F);
			}
			nTime |= (ushort)((lpDate.Minute & 0x3F) << 5);
			nTime |= (ushort)((lpDate.Hour & 0x1F) << 11);
			dt = (uint)((nTime & 0xFFFF) | ((nDate & 0xFFFF) << 16));

			return true;
		}
		/// <summary>
		/// Stores the member uncompressed when method equals Z_NO_COMPRESSION and deflates it at
		/// level 1 otherwise, stamped with the file's creation time. The file is streamed in 16 KB
		/// chunks; after a write error the member is still closed before false is returned.
		/// </summary>
		private bool ZipAppendFromFile(Zip zip, int method, string zipFileName, string fileName)
		{
			zip_fileinfo newFileInfo;
			int level = 1;
			if (method == Compression.Libs.zlib.zlib_h.Z_NO_COMPRESSION)
			{
				level = 0;
			}
			newFileInfo = new zip_fileinfo();
			if( SetTimeStamp(fileName, ref newFileInfo.dosDate) == false ){
				return false;
			}
			int errZip = Compression.Libs.zlib.zlib_h.ZIP_OK;
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				if (fs == null)
				{
					return false;
				}
				if (zip.zipOpenNewFileInZip(zipFileName,
											   newFileInfo,
											   null, 0, null, 0, null,
											   (level != 0) ? Compression.Libs.zlib.zlib_h.Z_DEFLATED : 0,
											   level) != Compression.Libs.zlib.zlib_h.ZIP_OK)
				{
					fs.Close();
					return false;
				}

				int size = 0;
				byte[] buf = new byte[ZIP_IO_BUFFER_SIZE];
				while ((size = fs.Read(buf, 0, ZIP_IO_BUFFER_SIZE)) > 0)
				{
					if (zip.zipWriteInFileInZip(buf, (uint)size) < Compression.Libs.zlib.zlib_h.ZIP_OK)
					{
						errZip = Compression.Libs.zlib.zlib_h.ZIP_ERRNO;
						break;
					}
				}
			}
			if (zip.zipCloseFileInZip() != Compression.Libs.zlib.zlib_h.ZIP_OK)
			{
				return false;
			}
			if (errZip != Compression.Libs.zlib.zlib_h.ZIP_OK)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Uses the same level rule as ZipAppendFromFile but writes the whole buffer in one call
		/// and leaves the default zip_fileinfo, so no timestamp is set.
		/// </summary>
		private bool ZipAppendFromMemory(Zip zip, int method, string zipFileName, Byte[] data, uint fileSize)
		{
			zip_fileinfo newFileInfo = new zip_fileinfo();
			int level = 1;
			if (method == Compression.Libs.zlib.zlib_h.Z_NO_COMPRESSION)
			{
				level = 0;
			}

			if (zip.zipOpenNewFileInZip(zipFileName,
										   newFileInfo,
										   null, 0, null, 0, null,
										   (level != 0) ? Compression.Libs.zlib.zlib_h.Z_DEFLATED : 0,
										   level) != Compression.Libs.zlib.zlib_h.ZIP_OK)
			{
				return false;
			}

			int errZip = Compression.Libs.zlib.zlib_h.ZIP_OK;
			if (zip.zipWriteInFileInZip(data, fileSize) < Compression.Libs.zlib.zlib_h.ZIP_OK)
			{
				errZip = Compression.Libs.zlib.zlib_h.ZIP_ERRNO;
			}

			if (zip.zipCloseFileInZip() != Compression.Libs.zlib.zlib_h.ZIP_OK)
			{
				return false;
			}
			if (errZip != Compression.Libs.zlib.zlib_h.ZIP_OK)
			{
				return false;
			}
			return true;
		}
	}
}
