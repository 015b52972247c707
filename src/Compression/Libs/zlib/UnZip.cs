using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace JalvoRia.Compression.Libs.zlib
{
	internal class UnZip
	{
		private struct CentralEntry
		{
			internal uint		version;
			internal uint		version_needed;
			internal uint		flag;
			internal uint		compression_method;
			internal uint		size_filename;
			internal uint		size_file_comment;
			internal uint		disk_num_start;
			internal uint		internal_fa;
			internal uint		external_fa;
			internal byte[]		extra;
		}

		private FileStream			file;
		private ZipArchive			archive;
		private CentralEntry[]		central;
		private uint				commentSize;
		private int					current;
		private Stream				currentStream;

		internal bool unzOpen(string path)
		{
			unzClose();
			try
			{
				file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				archive = new ZipArchive(file, ZipArchiveMode.Read, true);
				// the directory is read lazily: a broken one must fail here, not in a later call
				_ = archive.Entries.Count;
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
			{
				unzClose();
				return false;
			}
			// ZipArchive keeps the compression method to itself, so it comes from our own reading of the central directory
			try
			{
				central = ReadCentralDirectory(file);
			}
			catch (IOException)
			{
				central = null;
			}
			if (central != null && central.Length != archive.Entries.Count)
			{
				central = null;
			}
			current = 0;
			return true;
		}
		internal int unzGetGlobalInfo(ref unz_global_info pglobal_info)
		{
			if (archive == null)
			{
				return zlib_h.UNZ_PARAMERROR;
			}
			pglobal_info.number_entry = (uint)archive.Entries.Count;
			pglobal_info.size_comment = commentSize;
			return zlib_h.UNZ_OK;
		}
		// The buffer sizes are kept for the callers; a string needs no limit, so only the extra field honours its size.
		internal int unzGetCurrentFileInfo(ref unz_file_info pfile_info, ref string szFileName, int fileNameBufferSize, byte[] extraField, int extraFieldBufferSize, ref string szComment, int commentBufferSize)
		{
			if (IsCurrentValid() == false)
			{
				return zlib_h.UNZ_PARAMERROR;
			}
			ZipArchiveEntry entry = archive.Entries[current];
			// larger entries do not fit the 32-bit fields, and a truncated size would read back as a short file
			if (entry.Length > uint.MaxValue || entry.CompressedLength > uint.MaxValue)
			{
				return zlib_h.UNZ_BADZIPFILE;
			}

			unz_file_info info = new unz_file_info();
			info.uncompressed_size = (uint)entry.Length;
			info.compressed_size = (uint)entry.CompressedLength;
			info.crc = entry.Crc32;
			info.external_fa = (uint)entry.ExternalAttributes;
			if (central != null)
			{
				CentralEntry ce = central[current];
				info.version = ce.version;
				info.version_needed = ce.version_needed;
				info.flag = ce.flag;
				info.compression_method = ce.compression_method;
				info.size_filename = ce.size_filename;
				info.size_file_extra = (uint)ce.extra.Length;
				info.size_file_comment = ce.size_file_comment;
				info.disk_num_start = ce.disk_num_start;
				info.internal_fa = ce.internal_fa;
				info.external_fa = ce.external_fa;
				if (extraField != null && extraFieldBufferSize > 0)
				{
					Array.Copy(ce.extra, extraField, Math.Min(ce.extra.Length, Math.Min(extraFieldBufferSize, extraField.Length)));
				}
			}
			else
			{
				info.compression_method = (entry.CompressedLength != entry.Length) ? (uint)zlib_h.Z_DEFLATED : (uint)zlib_h.Z_NO_COMPRESSION;
				info.size_filename = (uint)Encoding.UTF8.GetByteCount(entry.FullName);
			}

			DateTime time = entry.LastWriteTime.DateTime;
			info.tmu_date.tm_sec = (uint)time.Second;
			info.tmu_date.tm_min = (uint)time.Minute;
			info.tmu_date.tm_hour = (uint)time.Hour;
			info.tmu_date.tm_mday = (uint)time.Day;
			info.tmu_date.tm_mon = (uint)(time.Month - 1);
			info.tmu_date.tm_year = (uint)time.Year;
			uint date = (uint)((Math.Max(time.Year - 1980, 0) << 9) | (time.Month << 5) | time.Day);
			uint clock = (uint)((time.Hour << 11) | (time.Minute << 5) | (time.Second / 2));
			info.dosDate = (date << 16) | clock;

			pfile_info = info;
			szFileName = entry.FullName;
			szComment = entry.Comment;
			return zlib_h.UNZ_OK;
		}
		internal int unzGoToNextFile()
		{
			if (archive == null)
			{
				return zlib_h.UNZ_PARAMERROR;
			}
			CloseStream();
			if (current + 1 >= archive.Entries.Count)
			{
				current = archive.Entries.Count;
				return zlib_h.UNZ_END_OF_LIST_OF_FILE;
			}
			current++;
			return zlib_h.UNZ_OK;
		}
		internal int unzOpenCurrentFile()
		{
			if (IsCurrentValid() == false)
			{
				return zlib_h.UNZ_PARAMERROR;
			}
			CloseStream();
			try
			{
				currentStream = archive.Entries[current].Open();
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is NotSupportedException)
			{
				return zlib_h.UNZ_BADZIPFILE;
			}
			return zlib_h.UNZ_OK;
		}
		internal int unzReadCurrentFile(ref byte[] buf, uint len)
		{
			if (currentStream == null || buf == null || len > buf.Length)
			{
				return zlib_h.UNZ_PARAMERROR;
			}
			try
			{
				return currentStream.ReadAtLeast(new Span<byte>(buf, 0, (int)len), (int)len, false);
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidDataException)
			{
				return zlib_h.UNZ_ERRNO;
			}
		}
		internal int unzCloseCurrentFile()
		{
			if (currentStream == null)
			{
				return zlib_h.UNZ_PARAMERROR;
			}
			CloseStream();
			return zlib_h.UNZ_OK;
		}
		internal int unzClose()
		{
			if (file == null)
			{
				return zlib_h.UNZ_PARAMERROR;
			}
			CloseStream();
			if (archive != null)
			{
				archive.Dispose();
				archive = null;
			}
			file.Dispose();
			file = null;
			central = null;
			commentSize = 0;
			current = 0;
			return zlib_h.UNZ_OK;
		}

		private bool IsCurrentValid()
		{
			return archive != null && current >= 0 && current < archive.Entries.Count;
		}
		private void CloseStream()
		{
			if (currentStream != null)
			{
				currentStream.Dispose();
				currentStream = null;
			}
		}
		// Null when the directory can't be read plainly (e.g. data before the archive); the caller then guesses the method from the sizes.
		private CentralEntry[] ReadCentralDirectory(Stream stream)
		{
			long length = stream.Length;
			if (length < 22)
			{
				return null;
			}
			int tailSize = (int)Math.Min(length, 22 + 0xFFFF);
			byte[] tail = new byte[tailSize];
			stream.Position = length - tailSize;
			stream.ReadExactly(tail);

			int eocd = -1;
			for (int i = tailSize - 22; i >= 0; i--)
			{
				if (BinaryPrimitives.ReadUInt32LittleEndian(tail.AsSpan(i)) == 0x06054b50)
				{
					eocd = i;
					break;
				}
			}
			if (eocd < 0)
			{
				return null;
			}
			commentSize = BinaryPrimitives.ReadUInt16LittleEndian(tail.AsSpan(eocd + 20));
			long count = BinaryPrimitives.ReadUInt16LittleEndian(tail.AsSpan(eocd + 10));
			long size = BinaryPrimitives.ReadUInt32LittleEndian(tail.AsSpan(eocd + 12));
			long offset = BinaryPrimitives.ReadUInt32LittleEndian(tail.AsSpan(eocd + 16));
			if (count == 0xFFFF || size == 0xFFFFFFFF || offset == 0xFFFFFFFF)
			{
				int locator = eocd - 20;
				if (locator < 0 || BinaryPrimitives.ReadUInt32LittleEndian(tail.AsSpan(locator)) != 0x07064b50)
				{
					return null;
				}
				long record = (long)BinaryPrimitives.ReadUInt64LittleEndian(tail.AsSpan(locator + 8));
				if (record < 0 || record > length - 56)
				{
					return null;
				}
				byte[] zip64 = new byte[56];
				stream.Position = record;
				stream.ReadExactly(zip64);
				if (BinaryPrimitives.ReadUInt32LittleEndian(zip64) != 0x06064b50)
				{
					return null;
				}
				count = (long)BinaryPrimitives.ReadUInt64LittleEndian(zip64.AsSpan(32));
				size = (long)BinaryPrimitives.ReadUInt64LittleEndian(zip64.AsSpan(40));
				offset = (long)BinaryPrimitives.ReadUInt64LittleEndian(zip64.AsSpan(48));
			}
			if (count < 0 || size < 0 || offset < 0 || size > int.MaxValue || count > size / 46 || offset > length - size)
			{
				return null;
			}

			byte[] directory = new byte[size];
			stream.Position = offset;
			stream.ReadExactly(directory);
			CentralEntry[] entries = new CentralEntry[count];
			int pos = 0;
			for (int i = 0; i < count; i++)
			{
				if (pos > directory.Length - 46 || BinaryPrimitives.ReadUInt32LittleEndian(directory.AsSpan(pos)) != 0x02014b50)
				{
					return null;
				}
				ReadOnlySpan<byte> header = directory.AsSpan(pos);
				int nameSize = BinaryPrimitives.ReadUInt16LittleEndian(header.Slice(28));
				int extraSize = BinaryPrimitives.ReadUInt16LittleEndian(header.Slice(30));
				int commentLength = BinaryPrimitives.ReadUInt16LittleEndian(header.Slice(32));
				if (46 + nameSize + extraSize + commentLength > header.Length)
				{
					return null;
				}
				entries[i].version = BinaryPrimitives.ReadUInt16LittleEndian(header.Slice(4));
				entries[i].version_needed = BinaryPrimitives.ReadUInt16LittleEndian(header.Slice(6));
				entries[i].flag = BinaryPrimitives.ReadUInt16LittleEndian(header.Slice(8));
				entries[i].compression_method = BinaryPrimitives.ReadUInt16LittleEndian(header.Slice(10));
				entries[i].size_filename = (uint)nameSize;
				entries[i].size_file_comment = (uint)commentLength;
				entries[i].disk_num_start = BinaryPrimitives.ReadUInt16LittleEndian(header.Slice(34));
				entries[i].internal_fa = BinaryPrimitives.ReadUInt16LittleEndian(header.Slice(36));
				entries[i].external_fa = BinaryPrimitives.ReadUInt32LittleEndian(header.Slice(38));
				entries[i].extra = header.Slice(46 + nameSize, extraSize).ToArray();
				pos += 46 + nameSize + extraSize + commentLength;
			}
			return entries;
		}
	}
}
