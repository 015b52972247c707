/*
 * Saves XLSX workbook state as a flat list of binary records, writes the list to a file and reads
 * it back. Each record is a 12-byte header (type, id, ext, length) followed by that many data
 * bytes. Serializer keeps the records in the order they were added, tracks the total byte count,
 * and saves or loads them end to end. XlsxSerializer backs up a book by turning its flag and each
 * zip entry's info, names and content into records. On restore it walks the list in order and
 * rebuilds the entries, then parses their XML. Restore depends on backup order: each entry's info
 * record must come before its name and data records, because those records apply to the most
 * recently created entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

using System.Xml;

using EC = JalvoRia.ExcelCreator;
using Compression = JalvoRia.Compression;

namespace JalvoRia.Xlsx
{

	/// <summary>
	/// Record ids stored in the header id field and used by restore to choose a handler. Ids 3 to 6
	/// repeat for each zip entry, in the order info, full name, file name, data.
	/// </summary>
	internal enum SerializeRecordId
	{
		/// <summary>
		/// Numbering starts at 1, so the ids that follow run 2 to 6 and END_OF_RecordId is 7.
		/// </summary>
		Zip_PrimeRecord = 1,
		Book_PrimeRecord,
		XmlsEntry_Record,
		XmlsEntry_FullName,
		XmlsEntry_FileName,
		XmlsEntry_Data,

		END_OF_RecordId
	}

	/// <summary>
	/// Loading accepts a header only when its type lies between Normal (65) and END_OF_DataType
	/// (66). Backup turns any negative type into Normal.
	/// </summary>
	internal enum SerializeType
	{
		Normal = 65,
		END_OF_DataType
	}

	/// <summary>
	/// Fixed 12-byte record header: a 2-byte type, a 2-byte id, a 4-byte ext and a 4-byte payload
	/// length, in that order. BitConverter uses the machine's byte order.
	/// </summary>
	internal class SerializeHeader
	{
		internal short type;
		internal short id;
		internal int ext;
		internal int len;

		internal bool SetBytes(byte[] bytes) { return SetBytes(bytes, 0); }

		/// <summary>
		/// Reads the four fields at the same widths and in the same order GetBytes writes them.
		/// Returns false on null input, or when fewer than 12 bytes remain after index, because
		/// BitConverter then throws and the catch turns that into false.
		/// </summary>
		internal bool SetBytes(byte[] bytes, int index)
		{
			if (bytes == null) return false;

			try
			{
				type = BitConverter.ToInt16(bytes, index); index += 2;
				id = BitConverter.ToInt16(bytes, index); index += 2;
				ext = BitConverter.ToInt32(bytes, index); index += 4;
				len = BitConverter.ToInt32(bytes, index);
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes 2+2+4+4 = 12 bytes into a stream created with capacity RECORD_SIZE. The internal
		/// buffer GetBuffer returns is therefore exactly one header long. Returns null if a write
		/// throws.
		/// </summary>
		internal byte[] GetBytes()
		{
			MemoryStream stream = new MemoryStream(RECORD_SIZE);
			try
			{
				stream.Write(BitConverter.GetBytes(type), 0, 2);
				stream.Write(BitConverter.GetBytes(id), 0, 2);
				stream.Write(BitConverter.GetBytes(ext), 0, 4);
				stream.Write(BitConverter.GetBytes(len), 0, 4);
			}
			catch
			{
				return null;
			}

			return stream.GetBuffer();
		}

		#region Constants

		internal const byte RECORD_SIZE = 12;

		#endregion Constants
	}

	/// <summary>
	/// One header plus its payload; hdr.len is the number of data bytes written after the header in
	/// the file.
	/// </summary>
	internal class SerializeRecord
	{
		internal SerializeHeader hdr = new SerializeHeader();
		internal byte[] data;
	}

    /// <summary>
    /// Holds records in serializeTable in insertion order and keeps dataSize equal to the byte
    /// count SaveFile writes for them. Backup and LoadFile add records; SaveFile writes them out.
    /// </summary>
    internal class Serializer : IDisposable
    {
		#region Constructors

		// --------------------------------------------------
		/// <summary>Constructor</summary>
		// --------------------------------------------------
		public Serializer() { }

		#endregion Constructors

		#region Internal methods

		// --------------------------------------------------
		/// <summary>set serialize file directory (property)</summary>
		// --------------------------------------------------
		internal string TemporaryPath { set { temporaryPath = value; } }

		// --------------------------------------------------
		/// <summary>Initial setting</summary>
		// --------------------------------------------------
		internal void Init() { dataSize = 0; }

		// --------------------------------------------------
		/// <summary>Release resources</summary>
		// --------------------------------------------------
		internal void Release()
		{
			// Empties the list and resets dataSize, so a new backup or load starts from nothing.
			serializeTable.Clear();
			Init();
		}

		// --------------------------------------------------
		/// <summary>add serialize record</summary>
		/// <param name="rec">serialize record</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int AddRecord(SerializeRecord rec)
		{
			// In the file, every record takes its payload plus a 12-byte header. A record with 10
			// data bytes adds 22 to dataSize. Always returns 0.
			dataSize += (rec.hdr.len + SerializeHeader.RECORD_SIZE);
			serializeTable.Add(rec);
			return 0;
		}

		// --------------------------------------------------
		/// <summary>get serialize file size</summary>
		/// <returns>file size</returns>
		// --------------------------------------------------
		internal int GetSize() { return dataSize; }

		// --------------------------------------------------
		/// <summary>backup data</summary>
		/// <param name="id">record id</param>
		/// <param name="ext">record extend</param>
		/// <param name="len">data byte size</param>
		/// <param name="data">serialize data buffer</param>
		/// <param name="type">-1=デフォルト</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int Backup(short id, short ext, int len, byte[] data, short type)
		{
			// The record gets its own array holding the first len bytes of data, so later changes
			// to the caller's buffer don't reach it. data must hold at least len bytes or
			// Array.Copy throws.
			SerializeRecord record = new SerializeRecord();

			record.data = new byte[len];
			record.hdr.id = id;
			record.hdr.ext = ext;
			record.hdr.len = len;
			// A negative type (the documented -1 default) becomes Normal, 65.
			if (type < 0) type = (short)SerializeType.Normal;
			record.hdr.type = type;
			Array.Copy(data, record.data, len);

			return AddRecord(record);
		}

		// --------------------------------------------------
		/// <summary>backup data</summary>
		/// <param name="id">record id</param>
		/// <param name="type">-1=デフォルト</param>
		/// <param name="ext">record extend</param>
		/// <param name="s">string</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int Backup(short id, short ext, string s, short type)
		{
			// Encoding.Unicode is UTF-16 with two bytes per character, so "abc" becomes a 6-byte
			// record. The restore code decodes name records with the same encoding.
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(s);
			return Backup(id, ext, bytes.Length, bytes, type);
		}

		// --------------------------------------------------
		/// <summary>serach record</summary>
		/// <param name="id">record id</param>
		/// <param name="type">record type-1=defult</param>
		/// <returns>serialize record(not found=null)</returns>
		// --------------------------------------------------
		internal SerializeRecord SearchRecord(short id, short type)
		{
			// Linear scan that returns the first record matching both id and type. Later records
			// with the same pair are never reached.
			int recordIndexMax = serializeTable.Count;
			for (int recordIndex = 0; recordIndex < recordIndexMax; recordIndex++)
			{
				SerializeRecord rec = serializeTable[recordIndex];
				if (rec.hdr.id == id && rec.hdr.type == type) return rec;
			}
			return null;
		}

		// --------------------------------------------------
		/// <summary>restore data</summary>
		/// <param name="rec">serialize recoed</param>
		/// <param name="id">record id</param>
		/// <param name="len">data byte size</param>
		/// <param name="bytes">utilize data buffer</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int Restore(SerializeRecord rec, short id, int len, ref byte[] bytes)
		{
			// With no record given, looks one up by id with type Normal, and returns -1 if none
			// exists.
			if (rec == null)
			{
				rec = SearchRecord(id, (short)SerializeType.Normal);
				if (rec == null) return -1;
			}
			// Copies no more than the record holds: asking for 4 bytes from a 1-byte record copies
			// 1. A caller-supplied buffer isn't resized, so it must hold at least that many bytes.
			if (len > rec.hdr.len) len = rec.hdr.len;
			if (bytes == null) bytes = new byte[len];
			Array.Copy(rec.data, bytes, len);
			return 0;
		}

		// --------------------------------------------------
		/// <summary>load serialize data</summary>
		/// <param name="fileStream">serialize file stream</param>
		/// <param name="size">read byte size limit</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int LoadFile(FileStream fileStream, int size)
		{
			// Returns -1 for a null stream or a header with a type outside 65..66, -2 when a
			// payload read returns nothing, otherwise 0.
			if (fileStream == null) return -1;

			// Existing records are discarded before reading, so the list holds only what this
			// stream supplies.
			Release();

			int ret = 0;
			int readSize = 0;
			int totalSize = 0;
			byte[] headerData = new byte[SerializeHeader.RECORD_SIZE];
			// The loop ends when a header read returns no bytes at end of stream, or when one of
			// the break conditions below is hit.
			while ((readSize = fileStream.Read(headerData, 0, SerializeHeader.RECORD_SIZE)) != 0)
			{
				totalSize += readSize;
				SerializeRecord rec = new SerializeRecord();
				rec.hdr.SetBytes(headerData);
				if (rec.hdr.type < (short)SerializeType.Normal || rec.hdr.type > (short)SerializeType.END_OF_DataType)
				{
					ret = -1;
					break;
				}
				// Zero-length records get an empty array, which matches SaveFile writing only the
				// header for them.
				rec.data = new byte[0];
				if (rec.hdr.len > 0)
				{
					rec.data = new byte[rec.hdr.len];
					if ((readSize = fileStream.Read(rec.data, 0, rec.hdr.len)) == 0)
					{
						ret = -2;
						break;
					}
					totalSize += readSize;
				}
				// Backup copies the payload once more and adds header plus payload to dataSize.
				Backup(rec.hdr.id, (short)rec.hdr.ext, rec.hdr.len, rec.data, rec.hdr.type);
				// totalSize counts header and payload bytes read. With size 22 and records of 10
				// and 10 data bytes, the first brings totalSize to 22 and the loop stops. With
				// size 34 it reads the second record too, reaching 44.
				if (totalSize >= size) break;
			}
			return ret;
		}

		// --------------------------------------------------
		/// <summary>load serialize file</summary>
		/// <param name="fileName">file name</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int LoadFile(string fileName)
		{
			// Reads the same layout as the stream overload, but through to end of file with no
			// size limit. Errors opening the file are not caught here.
			Release();

			int ret = 0;
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open))
			{
				byte[] headerData = new byte[SerializeHeader.RECORD_SIZE];
				while (fileStream.Read(headerData, 0, SerializeHeader.RECORD_SIZE) != 0)
				{
					SerializeRecord rec = new SerializeRecord();
					rec.hdr.SetBytes(headerData);
					if (rec.hdr.type < (short)SerializeType.Normal || rec.hdr.type > (short)SerializeType.END_OF_DataType)
					{
						ret = -1;
						break;
					}
					rec.data = new byte[0];
					if (rec.hdr.len > 0)
					{
						rec.data = new byte[rec.hdr.len];
						if (fileStream.Read(rec.data, 0, rec.hdr.len) == 0)
						{
							ret = -2;
							break;
						}
					}
					Backup(rec.hdr.id, (short)rec.hdr.ext, rec.hdr.len, rec.data, rec.hdr.type);
				}
				fileStream.Close();
			}

			return ret;
		}

		// --------------------------------------------------
		/// <summary>export serialize file</summary>
		/// <param name="fileStream">file stream</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int SaveFile(FileStream fileStream)
		{
			// Writes each record's header and then its payload in list order, the layout LoadFile
			// reads back. The stream is not closed here. Returns -1 for a null stream or any write
			// exception.
			if (fileStream == null) return -1;

			int ret = 0;

			try
			{
				int serializeTableMax = serializeTable.Count;
				for (int recordIndex = 0; recordIndex < serializeTableMax; recordIndex++)
				{
					SerializeRecord rec = serializeTable[recordIndex];
					fileStream.Write(rec.hdr.GetBytes(), 0, SerializeHeader.RECORD_SIZE);
					// Records with length 0 write only their 12-byte header.
					if (rec.hdr.len != 0)
						fileStream.Write(rec.data, 0, rec.hdr.len);
				}
			}
			catch (Exception)
			{
				ret = -1;
			}

			return ret;
		}

		// --------------------------------------------------
		/// <summary>export serialize file</summary>
		/// <param name="fileName">file name</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int SaveFile(string fileName)
		{
			int ret = 0;

			try
			{
				// FileMode.Create truncates an existing file. Any exception, including failure to
				// open the file, gives -1.
				using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
				{
					int serializeTableMax = serializeTable.Count;
					for (int recordIndex = 0; recordIndex < serializeTableMax; recordIndex++)
					{
						SerializeRecord rec = serializeTable[recordIndex];
						fileStream.Write(rec.hdr.GetBytes(), 0, SerializeHeader.RECORD_SIZE);
						if (rec.hdr.len != 0)
							fileStream.Write(rec.data, 0, rec.hdr.len);
					}
					fileStream.Close();
				}
			}
			catch (Exception)
			{
				ret = -1;
			}

			return ret;
		}

		#endregion Internal methods

		#region Member variables

		/// <summary>
		/// Running total of header plus payload bytes for all records in the table.
		/// </summary>
		internal int dataSize;
		/// <summary>
		/// Set through TemporaryPath; the restore methods copy it into the rebuilt zip and, when it
		/// is not empty, into each rebuilt entry.
		/// </summary>
		internal string temporaryPath;
		internal List<SerializeRecord> serializeTable = new List<SerializeRecord>();

		#endregion Member variables

		#region Dispose (IDisposable implementation)

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected bool disposed = false;

		/// <summary>
		/// Clears the table and sets it to null, so members that use serializeTable throw
		/// NullReferenceException after disposal. The disposed flag makes repeat calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				if (serializeTable != null)
				{
					serializeTable.Clear();
					serializeTable = null;
				}
			}
			disposed = true;
		}

		#endregion Dispose
	}

	internal class XmlsEntryRecord
	{
		internal uint fileSize;
		internal Compression.Libs.zlib.unz_file_info fileInfo = new Compression.Libs.zlib.unz_file_info();

		public XmlsEntryRecord() { }

		public XmlsEntryRecord(byte[] bytes)
		{
			SetBytes(bytes, 0);
		}

		internal bool SetBytes(byte[] bytes, int index)
		{
			return true;
		}
	}

    /// <summary>
    /// Maps a workbook and its zip entries onto Serializer records and rebuilds them from those
    /// records.
    /// </summary>
    internal class XlsxSerializer : Serializer
    {
		#region Constructors

		// --------------------------------------------------
		/// <summary>Constructor</summary>
		// --------------------------------------------------
        public XlsxSerializer() { }

		#endregion Constructors

		#region Internal methods

		// --------------------------------------------------
		/// <summary>xlsxデータのバックアップを行う（全シート対象）</summary>
		/// <param name="bookData">xlsx book data</param>
		/// <returns>対象がない場合-1</returns>
		// --------------------------------------------------
		internal int BackupBookData(XlsxBookData bookData) { return BackupBookData(bookData, true); }

		// --------------------------------------------------
		/// <summary>xlsxデータのバックアップを行う</summary>
		/// <param name="bookData">xlsx book data</param>
		/// <param name="isBackupSheet">true=全シート対象</param>
		// --------------------------------------------------
		internal int BackupBookData(XlsxBookData bookData, bool isBackupSheet)
		{
			// Release comes first so the table holds only this book. The book record is added
			// before the zip entry groups.
			Release();
			if (bookData == null) return -1;

			bookData.SetElementData();
			if (Backup_BookDataRecord(bookData) != 0) return -1;
			if (bookData.baseXlsxZip != null)
				if (Backup_ZipRecord(bookData.baseXlsxZip, isBackupSheet) != 0) return -1;
			return 0;
		}

		// --------------------------------------------------
		/// <summary>シートデータのバックアップを行う</summary>
		/// <param name="xmlsEntry">xlsx fragment data</param>
		/// <returns>対象がない場合-1</returns>
		// --------------------------------------------------
		internal int BackupSheetData(XmlsEntry xmlsEntry)
		{
			// Replaces the table with the one group of records for a single entry: info, optional
			// names, optional data.
			Release();

			if (xmlsEntry == null) return -1;
			if (Backup_XmlsEntryRecord(xmlsEntry) != 0) return -1;

			return 0;
		}

		// --------------------------------------------------
		/// <summary>xlsxデータのリストアを行う（全シート対象）</summary>
		/// <param name="bookData">xlsx book data</param>
		/// <param name="xlsxZip">xlsx zip data</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int RestoreBookData(ref XlsxBookData bookData, ref XlsxZip xlsxZip) { return RestoreBookData(ref bookData, ref xlsxZip, true, true); }

		// --------------------------------------------------
		/// <summary>xlsxデータのリストアを行う</summary>
		/// <param name="bookData">xlsx book data</param>
		/// <param name="xlsxZip">xlsx zip data</param>
		/// <param name="clearVarnameFlg">varname を消す／消さない</param>
		/// <param name="isLoadSheet">false:シート対象外（セルデータのみ）</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int RestoreBookData(ref XlsxBookData bookData, ref XlsxZip xlsxZip, bool clearVarnameFlg, bool isLoadSheet)
		{
			// Always gives the book a new XlsxZip, so restored entries never mix with earlier
			// ones. The ref parameter xlsxZip is set to the same object.
			if (bookData == null) bookData = new XlsxBookData();
			bookData.baseXlsxZip = new XlsxZip();
			bookData.baseXlsxZip.temporaryPath = this.temporaryPath;
			xlsxZip = bookData.baseXlsxZip;

			// Tracks the entry created by the latest XmlsEntry_Record. FullName, FileName and Data
			// records apply to it, so an info record must come before them.
			XmlsEntry xmlsEntry = null;

			// レコードを走査
			int recordIndex = 0;
			int serializeTableMax = serializeTable.Count;
			for (; recordIndex < serializeTableMax; recordIndex ++)
			{
				SerializeRecord rec = serializeTable[recordIndex];

				switch (rec.hdr.id)
				{
					case (short)SerializeRecordId.Book_PrimeRecord:
						Restore_BookDataRecord(ref bookData, rec);
						break;

					case (short)SerializeRecordId.Zip_PrimeRecord:
						Restore_ZipRecord(ref bookData.baseXlsxZip, rec);
						break;

					case (short)SerializeRecordId.XmlsEntry_Record:
					{
						xmlsEntry = new XmlsEntry();
						SetXmlsEntry(rec.data, ref xmlsEntry);
						bookData.baseXlsxZip.xmlsEntry.Add(xmlsEntry);
						// An empty temporaryPath leaves each entry's own value unchanged.
						if (!string.IsNullOrEmpty(this.temporaryPath))
							xmlsEntry.temporaryPath = this.temporaryPath;
					}
					break;

					case (short)SerializeRecordId.XmlsEntry_FullName:
						xmlsEntry.fullName = System.Text.Encoding.Unicode.GetString(rec.data);
						break;

					case (short)SerializeRecordId.XmlsEntry_FileName:
						xmlsEntry.fileName = System.Text.Encoding.Unicode.GetString(rec.data);
						break;

					case (short)SerializeRecordId.XmlsEntry_Data:
						Restore_XmlsEntryRecord(ref xmlsEntry, xlsxZip, rec);
						break;
				}
			}

			// With isLoadSheet false, entries are restored but GetElementData is not called.
			if (isLoadSheet) bookData.GetElementData(bookData.baseXlsxZip, clearVarnameFlg);
            
			return 0;
		}

		// --------------------------------------------------
		/// <summary>xlsxデータのリストアを行う（セルデータのみ／シート情報は持たない）</summary>
		/// <param name="bookData">xlsx book data</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int RestoreSheetData(ref XlsxBookData bookData)
		{
			// Unlike RestoreBookData, this creates no zip and ignores book and zip records. It
			// appends entries to the existing bookData.baseXlsxZip, which must therefore not be
			// null, without clearing earlier entries.
			if (bookData == null) bookData = new XlsxBookData();
			XlsxZip xlsxZip = bookData.baseXlsxZip;

			XmlsEntry xmlsEntry = null;

			// レコードを走査
			int recordIndex = 0;
			int serializeTableMax = serializeTable.Count;
			for (; recordIndex < serializeTableMax; recordIndex++)
			{
				SerializeRecord rec = serializeTable[recordIndex];

				switch (rec.hdr.id)
				{
					case (short)SerializeRecordId.XmlsEntry_Record:
					{
						xmlsEntry = new XmlsEntry();
						SetXmlsEntry(rec.data, ref xmlsEntry);
						bookData.baseXlsxZip.xmlsEntry.Add(xmlsEntry);
						if (!string.IsNullOrEmpty(this.temporaryPath))
							xmlsEntry.temporaryPath = this.temporaryPath;
					}
						break;

					case (short)SerializeRecordId.XmlsEntry_FullName:
						xmlsEntry.fullName = System.Text.Encoding.Unicode.GetString(rec.data);
						break;

					case (short)SerializeRecordId.XmlsEntry_FileName:
						xmlsEntry.fileName = System.Text.Encoding.Unicode.GetString(rec.data);
						break;

					case (short)SerializeRecordId.XmlsEntry_Data:
						Restore_XmlsEntryRecord(ref xmlsEntry, xlsxZip, rec);
						break;
				}
			}

			return 0;
		}

		// --------------------------------------------------
		/// <summary>保存しておいたヘッダー情報をXmlsEntryに設定する</summary>
		/// <param name="bytes">ヘッダー情報</param>
		/// <param name="xmlsEntry">xlsx fragment data</param>
		// --------------------------------------------------
		private void SetXmlsEntry(byte[] bytes, ref XmlsEntry xmlsEntry)
		{
			// Mirror of GetXmlsEntry: 21 four-byte unsigned values at offsets 0 to 80, with
			// fileDataSize last at offset 80. bytes must hold 84 bytes for every read to succeed.
			if (bytes == null || xmlsEntry == null) return;

			int index = 0;

			xmlsEntry.fileInfo.version = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.version_needed = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.flag = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.compression_method = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.dosDate = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.crc = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.compressed_size = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.uncompressed_size = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.size_filename = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.size_file_extra = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.size_file_comment = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.disk_num_start = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.internal_fa = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.external_fa = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.tmu_date.tm_sec = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.tmu_date.tm_min = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.tmu_date.tm_hour = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.tmu_date.tm_mday = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.tmu_date.tm_mon = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileInfo.tmu_date.tm_year = BitConverter.ToUInt32(bytes, index); index += 4;
			xmlsEntry.fileDataSize = BitConverter.ToUInt32(bytes, index);
		}

		// --------------------------------------------------
		/// <summary>xlsxデーターの開放</summary>
		/// <param name="bookData">xlsx book data</param>
		/// <param name="xlsxZip">xlsx zip data</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int DestroyBookData(ref XlsxBookData bookData, ref XlsxZip xlsxZip)
		{
			// Disposes whichever objects exist and nulls both caller references; always returns 0.
			if (bookData != null) { bookData.Dispose(); }
			if (xlsxZip != null) { xlsxZip.Dispose(); }
			bookData = null; xlsxZip = null;
			return 0;
		}

		// --------------------------------------------------
		/// <summary>xlsxシートデータの開放</summary>
		/// <param name="sheetData">xlsx sheet data</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int DestroySheetData(ref XlsxSheetData sheetData)
		{
			// Disposes the sheet if present and nulls the caller's reference; always returns 0.
			if (sheetData != null) { sheetData.Dispose(); }
			sheetData = null;
			return 0;
		}

		// --------------------------------------------------
		/// <summary>ファイルの内容をバックアップする</summary>
		/// <param name="id">record id</param>
		/// <param name="ext">record extend</param>
		/// <param name="fileName">file name</param>
		/// <param name="type">-1=Default</param>
		/// <returns>OK／読み込みエラーなら-3</returns>
		// --------------------------------------------------
		internal int BackupFile(short id, int ext, string fileName, short type)
		{
			// Stores a whole file as one record. The file length is cast to int, and a single Read
			// must return all of it; otherwise no record is added and -3 is returned.
			SerializeRecord rec = new SerializeRecord();
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				// ファイル全体のバイト数を取得する
				int fileSize = (int)fileStream.Length;
				rec.data = new byte[fileSize];
				rec.hdr.id = id;
				rec.hdr.ext = ext;
				rec.hdr.len = fileSize;
				if (type < 0) type = (short)SerializeType.Normal;
				rec.hdr.type = type;
				if (fileStream.Read(rec.data, 0, fileSize) != fileSize)
				{ fileStream.Close(); rec.data = null; return -3; }
				fileStream.Close();
				return AddRecord(rec);
			}
		}

		// --------------------------------------------------
		/// <summary>xlsx book private data backup</summary>
		/// <param name="bookData">xlsx book data</param>
		/// <returns>OK／エラーなら-1</returns>
		// --------------------------------------------------
		private int Backup_BookDataRecord(XlsxBookData bookData)
		{
			if (bookData == null) return -1;
			// BitConverter.GetBytes on a bool yields one byte, 1 or 0, which is why the length is
			// 1. The ext of -1 is stored as the int -1.
			return Backup((short)SerializeRecordId.Book_PrimeRecord, -1, 1, BitConverter.GetBytes(bookData.imageFileNonDeleteMode), -1);
		}

		// --------------------------------------------------
		/// <summary>xlsx book private data restore</summary>
		/// <param name="bookData">xlsx book data</param>
		/// <param name="rec">serialize record</param>
		/// <returns></returns>
		// --------------------------------------------------
		private int Restore_BookDataRecord(ref XlsxBookData bookData, SerializeRecord rec)
		{
			if (bookData == null) return -1;
			byte[] bytes = null;
			// Restore allocates a 1-byte buffer here; ToBoolean reads any nonzero byte as true.
			Restore(rec, (short)SerializeRecordId.Book_PrimeRecord, 1, ref bytes);
			bookData.imageFileNonDeleteMode = BitConverter.ToBoolean(bytes, 0);
			return 0;
		}

		// --------------------------------------------------
		/// <summary>xlsx fragment data restore</summary>
		/// <param name="xmlsEntry">xlsx fragment data</param>
		/// <param name="xlsxZip">xlsx book data</param>
		/// <param name="rec">serialize record</param>
		/// <returns></returns>
		// --------------------------------------------------
		private int Restore_XmlsEntryRecord(ref XmlsEntry xmlsEntry, XlsxZip xlsxZip, SerializeRecord rec)
		{
			// Returns -1 when no entry precedes this data record.
			if (xmlsEntry == null) return -1;
			// A zero-length record leaves fileData and fileDataSize as they were.
			if (rec.hdr.len > 0)
			{
				xmlsEntry.fileData = new byte[rec.hdr.len];
				xmlsEntry.fileDataSize = (uint)rec.hdr.len;
				Array.Copy(rec.data, xmlsEntry.fileData, rec.hdr.len);
			}

			int fullNameLength = xmlsEntry.fullName.Length;
			// Takes the last five characters. For "xl/workbook.xml" that is "k.xml", tested from
			// index 1 as ".xml"; for "_rels/.rels" it is ".rels"; for "vmlDrawing1.vml" it is
			// "1.vml". Names shorter than five characters get null.
			string fullNameExtension = (fullNameLength < 5) ? null : xmlsEntry.fullName.Substring(fullNameLength - 5); 
			
			// Consider specialized XML and VML using character strings
			if ((fullNameExtension != null &&
				(
					String.Compare(fullNameExtension, 1, ".xml", 0, 4) == 0 ||
					String.Compare(fullNameExtension, 0, ".rels", 0, 5) == 0
				)) ||
				String.Compare(fullNameExtension, 1, ".vml", 0, 4) == 0
			)
			{
				// Only files named vmlDrawing*.vml under xl/drawings/ are rewritten before
				// parsing.
				if (String.Compare(xmlsEntry.fileName, 0, "vmlDrawing", 0, 10) == 0
					&& xmlsEntry.fileName.EndsWith(".vml")
					&& xmlsEntry.fullName.StartsWith("xl/drawings/"))
				{
					// The bytes are decoded as UTF-8. The Replace call is limited to start index 0
					// and the declaration's length, so a utf-16 declaration is removed only when
					// it opens the text. Literal <br> tags are escaped so the XML reader accepts
					// them, and the text is re-encoded to UTF-8 with the size updated.
					StringBuilder sb =
						new StringBuilder(System.Text.Encoding.UTF8.GetString(xmlsEntry.fileData));
					sb.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "", 0, "<?xml version=\"1.0\" encoding=\"utf-16\"?>".Length);
					sb.Replace("<br>", "&lt;br&gt;");
					xmlsEntry.fileData = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
					xmlsEntry.fileDataSize = (uint)xmlsEntry.fileData.Length;
				}
				// The reader wraps the current fileData array in a MemoryStream; Attach and the
				// namespace lookup then use that reader.
				xmlsEntry.xlsxXml.reader = XmlReader.Create(new MemoryStream(xmlsEntry.fileData));
				xmlsEntry.xlsxXml.Attach();
				xmlsEntry.xlsxXml.namespaceURI = xmlsEntry.xlsxXml.reader.NamespaceURI;

				// Delete header information of a sheet,sharedStrings.xml and calcChain.xml in order to pursue improvement of performance
				if (String.Compare(xmlsEntry.fileName, 0, "sheet", 0, 5) == 0
					&& xmlsEntry.fileName.EndsWith(".xml")
					&& xmlsEntry.fullName.StartsWith("xl/worksheets/"))
				{
					// The reader keeps its own reference to the array, so dropping the entry's
					// copy leaves parsing intact. With fileDataSize 0, a later
					// Backup_XmlsEntryRecord writes no data record for such an entry unless it has
					// a temporary file.
					xmlsEntry.fileData = null;
					xmlsEntry.fileDataSize = 0;
				}
				else if (String.Compare(xmlsEntry.fileName, "sharedStrings.xml") == 0
					|| String.Compare(xmlsEntry.fileName, "calcChain.xml") == 0)
				{
					xmlsEntry.fileData = null;
					xmlsEntry.fileDataSize = 0;
				}
			}

			return 0;
		}

		// --------------------------------------------------
		/// <summary>xlsx zip data backup</summary>
		/// <param name="xlsxZip">xlsx zip data</param>
		/// <param name="isBackupSheet">true=全シート対象</param>
		/// <returns></returns>
		// --------------------------------------------------
		private int Backup_ZipRecord(XlsxZip xlsxZip, bool isBackupSheet)
		{
			// Returns -1 for a null zip, otherwise the first negative result from an entry backup,
			// or 0.
			if (xlsxZip == null) return -1;

			int ret;

			// XmlsEntry data backup
			int xmlsEntryMax = xlsxZip.xmlsEntry.Count;
			for (int xmlsEntryNo = 0; xmlsEntryNo < xmlsEntryMax; xmlsEntryNo++)
			{
				XmlsEntry target = xlsxZip.xmlsEntry[xmlsEntryNo];
				// With isBackupSheet false, worksheet entries are skipped. For example, fileName
				// "sheet1.xml" under fullName "xl/worksheets/sheet1.xml" is left out, while
				// "xl/workbook.xml" is still saved.
				if (isBackupSheet || 
					!(String.Compare(target.fileName, 0, "sheet", 0, 5) == 0 
						&& target.fileName.EndsWith(".xml")
						&& target.fullName.StartsWith("xl/worksheets/")))
				{
					if ((ret = Backup_XmlsEntryRecord(target)) < 0) return ret;
				}
			}

			return 0;
		}

		// --------------------------------------------------
		/// <summary>xlsx fragment data backup</summary>
		/// <param name="xmlsEntry">xlsx fragment data</param>
		/// <returns></returns>
		// --------------------------------------------------
		internal int Backup_XmlsEntryRecord(XmlsEntry xmlsEntry)
		{
			// Writes records in the order restore expects: 84-byte info, then full name and file
			// name when not empty, then data. Error codes are -2 (info), -3 (full name), -4 (file
			// name), -5 (in-memory data) and -6 (temporary file).
			int ret = 0;

			// ヘッダー部
			if ((ret = (Backup((short)SerializeRecordId.XmlsEntry_Record, -1, XlsxSerializer.XMLSENTRY_RECORDSIZE, GetXmlsEntry(xmlsEntry), -1))) < 0)
				return -2;

			// fullName
			if (!string.IsNullOrEmpty(xmlsEntry.fullName))
				if ((ret = Backup((short)SerializeRecordId.XmlsEntry_FullName, -1, xmlsEntry.fullName, -1)) < 0)
					return -3;

			// fileName
			if (!string.IsNullOrEmpty(xmlsEntry.fileName))
				if ((ret = Backup((short)SerializeRecordId.XmlsEntry_FileName,  -1, xmlsEntry.fileName, -1)) < 0)
					return -4;

			// fileData
			if (xmlsEntry.xlsxXml.temporaryFile != null)
			{
				// A temporary file takes precedence: its whole content becomes the data record,
				// and the in-memory buffer is ignored.
				if ((ret = BackupFile((short)SerializeRecordId.XmlsEntry_Data, -1, xmlsEntry.xlsxXml.temporaryFile.GetFileName(), -1)) < 0)
					return -6;
			}
			else
			{
				// Without a temporary file, data is written only when fileDataSize is above 0, so
				// entries whose buffer was dropped on restore get no data record.
				if (xmlsEntry.fileDataSize > 0)
					if ((ret = Backup((short)SerializeRecordId.XmlsEntry_Data, -1, (int)xmlsEntry.fileDataSize, xmlsEntry.fileData, -1)) < 0)
						return -5;
			}

			return 0;
		}

		// --------------------------------------------------
		/// <summary>XmlsEntryを取得する</summary>
		/// <param name="xmlsEntry">XmlsEntry</param>
		/// <returns></returns>
		// --------------------------------------------------
		private byte[] GetXmlsEntry(XmlsEntry xmlsEntry)
		{
			// 21 fields of 4 bytes fill exactly the 84-byte capacity, so the returned buffer
			// matches XMLSENTRY_RECORDSIZE and the layout SetXmlsEntry reads. Returns null if a
			// write throws.
			MemoryStream stream = new MemoryStream(XMLSENTRY_RECORDSIZE);

			try
			{
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.version), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.version_needed), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.flag), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.compression_method), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.dosDate), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.crc), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.compressed_size), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.uncompressed_size), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.size_filename), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.size_file_extra), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.size_file_comment), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.disk_num_start), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.internal_fa), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.external_fa), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.tmu_date.tm_sec), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.tmu_date.tm_min), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.tmu_date.tm_hour), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.tmu_date.tm_mday), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.tmu_date.tm_mon), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileInfo.tmu_date.tm_year), 0, 4);
				stream.Write(BitConverter.GetBytes(xmlsEntry.fileDataSize), 0, 4);
			}
			catch 
			{ 
				return null; 
			}

			return stream.GetBuffer();
		}

		// --------------------------------------------------
		/// <summary>xlsx zip data restore</summary>
		/// <param name="xlsxZip">xlsx zip data</param>
		/// <param name="rec">serialize record</param>
		/// <returns></returns>
		// --------------------------------------------------
		private int Restore_ZipRecord(ref XlsxZip xlsxZip, SerializeRecord rec)
		{
			if (xlsxZip == null) return -1;
			byte[] bytes = null;
			Restore(rec, rec.hdr.id, 4, ref bytes);

			return 0;
		}

		#endregion Internal methods

		#region Constants

		/// <summary>
		/// 21 four-byte fields: 20 from fileInfo and its date, plus fileDataSize.
		/// </summary>
		internal const byte XMLSENTRY_RECORDSIZE = 84;

		#endregion Constants
	}
}
