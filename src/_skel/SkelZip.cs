// SKELETON: replaced by the real files of the zip layer and Crypt; delete when done.
using System;
namespace JalvoRia.Compression.Libs.zlib
{
	internal static class zlib_h
	{
		internal const int Z_NO_COMPRESSION = 0;
		internal const int Z_DEFLATED = 8;
		internal const int UNZ_OK = 0;
		internal const int UNZ_END_OF_LIST_OF_FILE = -100;
		internal const int ZIP_OK = 0;
		internal const int ZIP_ERRNO = -1;
	}
	internal struct tm_unz { internal uint tm_sec, tm_min, tm_hour, tm_mday, tm_mon, tm_year; }
	internal struct unz_file_info
	{
		internal uint version, version_needed, flag, compression_method, dosDate, crc, compressed_size, uncompressed_size,
			size_filename, size_file_extra, size_file_comment, disk_num_start, internal_fa, external_fa;
		internal tm_unz tmu_date;
	}
	internal struct unz_global_info { internal uint number_entry; internal uint size_comment; }
	internal struct zip_fileinfo { internal uint dosDate; }
	internal class UnZip
	{
		internal bool unzOpen(string path) { throw new NotImplementedException(); }
		internal int unzGetGlobalInfo(ref unz_global_info pglobal_info) { throw new NotImplementedException(); }
		internal int unzGetCurrentFileInfo(ref unz_file_info pfile_info, ref string szFileName, int fileNameBufferSize, byte[] extraField, int extraFieldBufferSize, ref string szComment, int commentBufferSize) { throw new NotImplementedException(); }
		internal int unzGoToNextFile() { throw new NotImplementedException(); }
		internal int unzOpenCurrentFile() { throw new NotImplementedException(); }
		internal int unzReadCurrentFile(ref byte[] buf, uint len) { throw new NotImplementedException(); }
		internal int unzCloseCurrentFile() { throw new NotImplementedException(); }
		internal int unzClose() { throw new NotImplementedException(); }
	}
	internal class Zip
	{
		internal bool zipOpen(string pathname, int append) { throw new NotImplementedException(); }
		internal int zipOpenNewFileInZip(string filename, zip_fileinfo zipfi, byte[] extrafield_local, int size_extrafield_local, byte[] extrafield_global, int size_extrafield_global, string comment, int method, int level) { throw new NotImplementedException(); }
		internal int zipWriteInFileInZip(byte[] buf, uint len) { throw new NotImplementedException(); }
		internal int zipCloseFileInZip() { throw new NotImplementedException(); }
		internal int zipClose(string global_comment) { throw new NotImplementedException(); }
	}
}
namespace JalvoRia.Xlsx
{
	internal class Crypt
	{
		internal bool DecryptToPackage(string encryptedFileName, string packageFileName, string password) { throw new NotImplementedException(); }
	}
}
