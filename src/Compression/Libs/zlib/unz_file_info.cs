/*
 * Plain structs that carry zip metadata between UnZip, Zip and their callers.
 * unzGetCurrentFileInfo fills only some of the unz_file_info fields; the rest stay zero, as do
 * version and flag.
 */
namespace JalvoRia.Compression.Libs.zlib
{
	internal struct tm_unz
	{
		internal uint		tm_sec;
		internal uint		tm_min;
		internal uint		tm_hour;
		internal uint		tm_mday;
		internal uint		tm_mon;			/* 0-11 */
		internal uint		tm_year;		/* full year */
	}

	internal struct unz_file_info
	{
		internal uint		version;
		internal uint		version_needed;
		internal uint		flag;
		internal uint		compression_method;
		internal uint		dosDate;
		internal uint		crc;
		internal uint		compressed_size;
		internal uint		uncompressed_size;
		internal uint		size_filename;
		internal uint		size_file_extra;
		internal uint		size_file_comment;
		internal uint		disk_num_start;
		internal uint		internal_fa;
		internal uint		external_fa;
		internal tm_unz		tmu_date;
	}

	internal struct unz_global_info
	{
		internal uint		number_entry;
		internal uint		size_comment;
	}

	internal struct zip_fileinfo
	{
		/// <summary>
		/// Packed as in DosDateToDateTime; 0 takes the time of writing.
		/// </summary>
		internal uint		dosDate;
	}
}
