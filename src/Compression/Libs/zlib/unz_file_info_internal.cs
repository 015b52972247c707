namespace JalvoRia.Compression.Libs.zlib
{
	/// <summary>
	/// A uint field limits local-header offsets to below 4 GiB.
	/// </summary>
	struct unz_file_info_internal
	{
		internal uint		offset_curfile;				/* relative offset of local header 4 bytes */
	}
}
