/*
 * Mirrors the Windows COM STATSTG record describing a storage or stream element, and FILETIME,
 * whose two 32-bit fields hold the low and high halves of one 64-bit time.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvoRia.Ole
{
	internal struct STATSTG
	{
		internal string             pwcsName;
		internal int                type;
		internal long               cbSize;
		internal FILETIME           mtime;
		internal FILETIME           ctime;
		internal FILETIME           atime;
		internal int                grfMode;
		internal int                grfLocksSupported;
		internal Guid               clsid;
		internal int                grfStateBits;
		internal int                reserved;
	}
	internal struct FILETIME
	{
		internal int	dwLowDateTime;
		internal int	dwHighDateTime;
	}
}
