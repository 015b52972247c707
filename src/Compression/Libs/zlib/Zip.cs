/*
 * Writes a zip file through ZipArchive, behind zlib-style calls that return the ZIP_ codes of
 * zlib_h. zipOpen creates a new archive when append is 0, and otherwise opens an existing one for
 * update. zipOpenNewFileInZip starts an entry and holds its stream, zipWriteInFileInZip appends
 * bytes to it, and zipCloseFileInZip finishes it. zipClose finishes any open entry, disposes the
 * archive so its directory is written, and then closes the file. Only one entry stream is held;
 * starting a new entry first closes the previous one.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace JalvoRia.Compression.Libs.zlib
{
	internal class Zip
	{
		private FileStream			file;
		private ZipArchive			archive;
		private Stream				entryStream;

		internal bool zipOpen(string pathname, int append)
		{
			// A second zipOpen without a zipClose is refused, and the first archive stays open.
			if (archive != null)
			{
				return false;
			}
			try
			{
				if (append == 0)
				{
					file = new FileStream(pathname, FileMode.Create, FileAccess.Write);
					// leaveOpen is true, so zipClose disposes the file separately after the
					// archive.
					archive = new ZipArchive(file, ZipArchiveMode.Create, true);
				}
				else
				{
					file = new FileStream(pathname, FileMode.Open, FileAccess.ReadWrite);
					archive = new ZipArchive(file, ZipArchiveMode.Update, true);
				}
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
			{
				if (file != null)
				{
					file.Dispose();
					file = null;
				}
				archive = null;
				return false;
			}
			return true;
		}
		internal int zipOpenNewFileInZip(string filename, zip_fileinfo zipfi, byte[] extrafield_local, int size_extrafield_local, byte[] extrafield_global, int size_extrafield_global, string comment, int method, int level)
		{
			// ZipArchive can't write raw extra fields: refuse them rather than drop them
			if (archive == null || String.IsNullOrEmpty(filename) || size_extrafield_local > 0 || size_extrafield_global > 0 ||
				(method != zlib_h.Z_NO_COMPRESSION && method != zlib_h.Z_DEFLATED))
			{
				return zlib_h.ZIP_PARAMERROR;
			}
			if (entryStream != null)
			{
				int err = zipCloseFileInZip();
				if (err != zlib_h.ZIP_OK)
				{
					return err;
				}
			}

			// Method Z_NO_COMPRESSION or level 0 gives NoCompression, level 1 gives Fastest, and
			// every other level (for example 9 or -1) gives Optimal.
			CompressionLevel compressionLevel = CompressionLevel.Optimal;
			if (method == zlib_h.Z_NO_COMPRESSION || level == 0)
			{
				compressionLevel = CompressionLevel.NoCompression;
			}
			else if (level == 1)
			{
				compressionLevel = CompressionLevel.Fastest;
			}
			try
			{
				ZipArchiveEntry entry = archive.CreateEntry(filename, compressionLevel);
				entry.LastWriteTime = DosDateToDateTime(zipfi.dosDate);
				if (comment != null)
				{
					entry.Comment = comment;
				}
				entryStream = entry.Open();
			}
			catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is NotSupportedException || ex is InvalidOperationException)
			{
				return zlib_h.ZIP_ERRNO;
			}
			return zlib_h.ZIP_OK;
		}
		internal int zipWriteInFileInZip(byte[] buf, uint len)
		{
			if (entryStream == null)
			{
				return zlib_h.ZIP_PARAMERROR;
			}
			// Zero bytes succeed before buf is checked, so a null buffer is accepted here.
			if (len == 0)
			{
				return zlib_h.ZIP_OK;
			}
			if (buf == null || len > buf.Length)
			{
				return zlib_h.ZIP_PARAMERROR;
			}
			try
			{
				entryStream.Write(buf, 0, (int)len);
			}
			catch (Exception ex) when (ex is IOException || ex is NotSupportedException)
			{
				return zlib_h.ZIP_ERRNO;
			}
			return zlib_h.ZIP_OK;
		}
		internal int zipCloseFileInZip()
		{
			if (entryStream == null)
			{
				return zlib_h.ZIP_PARAMERROR;
			}
			// The field is cleared before Dispose, so a failing dispose still leaves no entry open
			// for the next call.
			Stream stream = entryStream;
			entryStream = null;
			try
			{
				stream.Dispose();
			}
			catch (IOException)
			{
				return zlib_h.ZIP_ERRNO;
			}
			return zlib_h.ZIP_OK;
		}
		internal int zipClose(string global_comment)
		{
			if (archive == null)
			{
				return zlib_h.ZIP_PARAMERROR;
			}
			int err = zlib_h.ZIP_OK;
			if (entryStream != null)
			{
				// An error from the open entry is kept, but the archive and the file are still
				// closed.
				err = zipCloseFileInZip();
			}
			try
			{
				if (global_comment != null)
				{
					archive.Comment = global_comment;
				}
				archive.Dispose();
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is NotSupportedException)
			{
				err = zlib_h.ZIP_ERRNO;
			}
			try
			{
				file.Dispose();
			}
			catch (IOException)
			{
				err = zlib_h.ZIP_ERRNO;
			}
			// Both fields are cleared even on failure, so zipOpen can be called again.
			archive = null;
			file = null;
			return err;
		}

		// The DOS date is in the high half and the time in the low half, as in the zip headers.
		// A date that is no valid DOS date (the callers pass 0 when they have none) means the time of writing.
		private static DateTime DosDateToDateTime(uint dosDate)
		{
			int year = (int)((dosDate >> 25) & 0x7F) + 1980;
			int month = (int)((dosDate >> 21) & 0x0F);
			int day = (int)((dosDate >> 16) & 0x1F);
			int hour = (int)((dosDate >> 11) & 0x1F);
			int minute = (int)((dosDate >> 5) & 0x3F);
			// The low 5 bits hold seconds halved: a time half of 29655 gives 14:30:46.
			int second = (int)(dosDate & 0x1F) * 2;
			// DaysInMonth is evaluated only once the month is known to be 1-12, since it throws
			// for a month such as 0.
			if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month) ||
				hour > 23 || minute > 59 || second > 59)
			{
				return DateTime.Now;
			}
			return new DateTime(year, month, day, hour, minute, second);
		}
	}
}
