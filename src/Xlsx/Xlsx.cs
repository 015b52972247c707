/*
 * Declares shared constants and interop layouts for the workbook code: a DEVMODE struct marshalled
 * sequentially for printer and display settings, enums naming search modes, formula token kinds,
 * style-change targets, cell value kinds, theme font slots, drawing and relationship kinds, the
 * numeric codes for encryption algorithms, hashes, providers and flags, and, in a second
 * namespace, cell addressing modes, the public WriteMode buffer sizes and the package OpenMode
 * states.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Drawing.Imaging;

using JalvoRia.ExcelCreator;

namespace JalvoRia.Xlsx
{
	/// <summary>
	/// CharSet.Auto lets the marshaller pick ANSI or Unicode for the two ByValTStr fields, which
	/// changes the struct's unmanaged size; each is a fixed 32-character buffer.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct DEVMODE
	{
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32)]
		internal string	 dmDeviceName;

		internal short	dmSpecVersion;
		internal short	dmDriverVersion;
		internal short	dmSize;
		internal short	dmDriverExtra;
		internal int	dmFields;
		internal short	dmOrientation;
		internal short	dmPaperSize;
		internal short	dmPaperLength;
		internal short	dmPaperWidth;
		internal short	dmScale;
		internal short	dmCopies;
		internal short	dmDefaultSource;
		internal short	dmPrintQuality;
		internal short	dmColor;
		internal short	dmDuplex;
		internal short	dmYResolution;
		internal short	dmTTOption;
		internal short	dmCollate;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32)]
		internal string	dmFormName;
		internal short	dmLogPixels;
		internal short	dmBitsPerPel;
		internal int	dmPelsWidth;
		internal int	dmPelsHeight;
		internal int	dmDisplayFlags;
		internal int	dmDisplayFrequency;
		internal int	dmICMMethod;
		internal int	dmICMIntent;
		internal int	dmMediaType;
		internal int	dmDitherType;
		internal int	dmReserved1;
		internal int	dmReserved2;
		internal int	dmPanningWidth;
		internal int	dmPanningHeight;
	}
	internal enum SearchMode
	{
		FindOnly,
		FindOfStartPos,
		FindOfNext,
	}
	internal enum FormulaTypes
	{
		Invalid,
		EOF,
		DoubleQuote,
		SingleQuote,
		Operator,
		ETC,
		Space,
		Table,
	}
	internal enum ChangeXfnoMode
	{
		ChangeBorder,
		ChangeFont,
		ChangeFill,
		ChangeNumFmt,
		ChangeCellStyle,
		ChangeAlignment,
		ChangeProtection,
	}
	internal enum XlsxCellValueType
	{
		Clear,
		XFNO,
		Boolean,
		Error,
		InlineStr,
		Long,
		Int64,
		Double,
		String,
		FormulaV,
		FormulaS,
		InitValue,
		DateString,
	}
	/// <summary>
	/// MaxIndex equals 4, the count of the font slots declared before it.
	/// </summary>
	internal enum XlsxThemeFontType
	{
		latin,
		ea,
		cs,
		Jpan,
		MaxIndex,
	}
	internal enum XlsxDrawType
	{
		Unknown,
		Picture,
		Shape,
		Connect,
		Group,
		GraphicFrame,
	}
	internal enum XlsxRelationType
	{
		Unknown,
		Drawing,
		Table,
		Chart,
		PivotTable,
		Comments,
		Hyperlink,
		CtrlProp,
		VmlDrawing,
		ChartUserShapes,
	}
	/// <summary>
	/// The nonzero values match the Windows CryptoAPI ALG_ID codes for RC4 and for AES with 128,
	/// 192 and 256 bit keys.
	/// </summary>
	internal enum AlgId
	{
		ByFlags	= 0x00000000,
		RC4		= 0x00006801,
		AES128	= 0x0000660E,
		AES192	= 0x0000660F,
		AES256	= 0x00006610,
	}
	internal enum AlgHashId
	{
		Any		= 0x00000000,
		RC4		= 0x00008000,
		SHA1	= 0x00008004,
	}
	/// <summary>
	/// AES 0x18 and RC4 1 match the CryptoAPI provider types PROV_RSA_AES and PROV_RSA_FULL.
	/// </summary>
	internal enum ProviderType
	{
		Any		= 0x00000000,
		RC4		= 0x00000001,
		AES		= 0x00000018,
	}
	/// <summary>
	/// Each member is a single bit, so values combine with bitwise OR; for example fCryptoAPI
	/// together with fAES gives 0x24.
	/// </summary>
	internal enum EncryptionFlags
	{
		None		= 0x0000,
		Reserved1	= 0x0001,
		Reserved2	= 0x0002,
		fCryptoAPI	= 0x0004,
		fDocProps	= 0x0008,
		fExternal	= 0x0010,
		fAES		= 0x0020,
	}
}

namespace JalvoRia.ExcelCreator.Xlsx
{
	internal enum CellMode
	{
		Cell,
		Pos,
	}
	/// <summary>
	/// <para>バッファサイズを指定します</para>
	/// </summary>
	public enum WriteMode
	{
		/// <summary>
		/// <para>小容量</para>
		/// <para>メモリ消費量が少ない為、セル多数の処理が可能となりますが、時間がかかります</para>
		/// </summary>
		Small = 256,
		/// <summary>
		/// <para>標準</para>
		/// </summary>
		Normal = 1024,
		/// <summary>
		/// <para>中容量</para>
		/// <para>メモリ消費量が大きく、セル多数の処理時にシステムエラーが発生する場合があります</para>
		/// </summary>
		Medium = 4 * 1024,
		/// <summary>
		/// <para>大容量</para>
		/// <para>メモリ消費量が大きく、セル多数の処理時にシステムエラーが発生する場合があります</para>
		/// </summary>
		Large = 16 * 1024,
		/// <summary>
		/// <para>最大容量</para>
		/// <para>メモリ消費量が大きく、セル多数の処理時にシステムエラーが発生する場合があります</para>
		/// </summary>
		Extreme = 64 * 1024,
		/// <summary>
		/// <para>フルサイズ</para>
		/// </summary>
		Full = 1024 * 1024,
	}
	/// <summary>
	/// NotOpen is -1 and no member is 0, so a default OpenMode value matches none of the named
	/// states.
	/// </summary>
	internal enum OpenMode
	{
		NotOpen		= -1,
		Create		= 1,
		Read		= 2,
		ReadWrite	= 3,
		Overlay		= 4,
	}
}
