/*
 * Reads a zip file entry by entry through ZipArchive, behind zlib-style calls that return the
 * status codes of zlib_h. unzOpen opens the file and archive and puts the cursor on the first
 * entry. unzGetCurrentFileInfo, unzOpenCurrentFile and unzReadCurrentFile act on the entry at the
 * cursor, and unzGoToNextFile advances it after closing any open entry stream, so at most one
 * entry stream is open at a time. unzClose releases the stream, the archive and the file; unzOpen
 * calls it first, so opening again drops the previous archive.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace JalvoRia.Compression.Libs.zlib
{
	internal class UnZip
	{
		private FileStream			file;
		private ZipArchive			archive;
		private int					current;
		private Stream				currentStream;

		internal bool unzOpen(string path)
		{
			unzClose();
			try
			{
				file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				// leaveOpen is true, so disposing the archive leaves the file open, and unzClose
				// disposes the file itself.
				archive = new ZipArchive(file, ZipArchiveMode.Read, true);
				// the directory is read lazily: a broken one must fail here, not in a later call
				_ = archive.Entries.Count;
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
			{
				unzClose();
				return false;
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
			return zlib_h.UNZ_OK;
		}
		// The buffer sizes are kept for the callers; a string needs no limit.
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
			// ZipArchive keeps the method to itself; only a stored entry has both sizes equal.
			info.compression_method = (entry.CompressedLength != entry.Length) ? (uint)zlib_h.Z_DEFLATED : (uint)zlib_h.Z_NO_COMPRESSION;
			// A byte count and not a character count: "ä.xml" is 5 characters but 6 bytes.
			info.size_filename = (uint)Encoding.UTF8.GetByteCount(entry.FullName);

			DateTime time = entry.LastWriteTime.DateTime;
			info.tmu_date.tm_sec = (uint)time.Second;
			info.tmu_date.tm_min = (uint)time.Minute;
			info.tmu_date.tm_hour = (uint)time.Hour;
			info.tmu_date.tm_mday = (uint)time.Day;
			// tm_mon runs 0-11, so March is stored as 2.
			info.tmu_date.tm_mon = (uint)(time.Month - 1);
			info.tmu_date.tm_year = (uint)time.Year;
			// Years before 1980 are clamped to 0. The year offset goes in bits 9-15, the month in
			// bits 5-8 and the day in bits 0-4.
			uint date = (uint)((Math.Max(time.Year - 1980, 0) << 9) | (time.Month << 5) | time.Day);
			// Seconds are stored halved, so an odd second rounds down: 14:30:46 packs to
			// (14<<11)|(30<<5)|23 = 29655.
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
			// After the last entry the cursor is left at Count, so IsCurrentValid fails and the
			// info and open calls return UNZ_PARAMERROR. With 3 entries and the cursor at 2, it
			// becomes 3.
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
			// Passing this check means len fits in buf, which also makes the int cast below
			// lossless.
			if (currentStream == null || buf == null || len > buf.Length)
			{
				return zlib_h.UNZ_PARAMERROR;
			}
			try
			{
				// Returns a byte count, not a status. It is fewer than len only at the end of the
				// entry and 0 once the entry is exhausted; a negative value is UNZ_ERRNO.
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
	}
}
