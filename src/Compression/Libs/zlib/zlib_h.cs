/*
 * Compression methods and status codes for UnZip and Zip. 0 is success and failures are negative;
 * -1 and -102 mean the same for both prefixes.
 */
namespace JalvoRia.Compression.Libs.zlib
{
	internal static class zlib_h
	{
		internal const int		Z_NO_COMPRESSION = 0;
		internal const int		Z_DEFLATED = 8;

		internal const int		UNZ_OK = 0;
		internal const int		UNZ_END_OF_LIST_OF_FILE = -100;
		internal const int		UNZ_ERRNO = -1;
		internal const int		UNZ_PARAMERROR = -102;
		internal const int		UNZ_BADZIPFILE = -103;

		internal const int		ZIP_OK = 0;
		internal const int		ZIP_ERRNO = -1;
		internal const int		ZIP_PARAMERROR = -102;
	}
}
