using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator.Xlsx {
	//*************************************************************************
	/// <summary>
	/// The core behind CreatorExpress and Cell: the one open book, the selected range and the
	/// error code of the last call.
	/// </summary>
	//*************************************************************************
	internal class ExpressCore {

		public ExpressCore( int key ) {
		}

		//**********
		//¶ プロパティ
		//**********
		internal ErrorNo ErrorNo {
			get { return this.errorNo; }
		}

		internal int SheetNo {
			set {
				if ( this.bookInfo == null ) { this.errorNo = ErrorNo.NotOpen; return; }
				XlsxSheetData sheetData = this.bookInfo.xlsxBookData.SelectSheet( value );
				if ( sheetData == null ) { this.errorNo = ErrorNo.SheetNo; return; }
				this.bookInfo.sheetNo = value;
				this.bookInfo.xlsxSheetData = sheetData;
				this.errorNo = ErrorNo.None;
			}
		}

		/// <summary>Taken when the next book is created or opened.</summary>
		internal bool RefAttrMode {
			get { return this.refAttrMode; }
			set { this.refAttrMode = value; }
		}

		/// <summary>The folder of the next book's temporary files; empty for the system's.</summary>
		internal string TemporaryPath {
			set { this.temporaryPath = value; }
		}

		internal object Value {
			set {
				if ( this.bookInfo == null ) { this.errorNo = ErrorNo.NotOpen; return; }
				if ( !this.selectValid ) { this.errorNo = ErrorNo.Locate; return; }
				XlsxCellValue cellValue = this.ToCellValue( value );
				if ( cellValue == null ) { this.errorNo = ErrorNo.DataKind; return; }
				for ( int y = this.sy; y <= this.ey; y++ ) {
					for ( int x = this.sx; x <= this.ex; x++ ) {
						if ( !this.WriteCell( x, y, cellValue ) ) { return; }
					}
				}
				this.errorNo = ErrorNo.None;
			}
		}

		/// <summary>
		/// The style index for the following writes to the selection. Read back without one set,
		/// it is the style a written cell takes from the sheet in RefAttrMode, else 0.
		/// </summary>
		internal int AttrNo {
			get {
				if ( this.bookInfo == null ) { this.errorNo = ErrorNo.NotOpen; return 0; }
				this.errorNo = ErrorNo.None;
				if ( this.attrNo >= 0 ) { return this.attrNo; }
				if ( !this.bookInfo.xlsxBookData.refAttrMode ) { return 0; }
				if ( !this.selectValid ) { this.errorNo = ErrorNo.Locate; return 0; }
				XlsxSheetData sheetData = this.bookInfo.xlsxSheetData;
				CT_c cell = sheetData.worksheet.sheetData.SelectCell( this.sx, this.sy );
				int xfno = ( cell != null && XlsxBaseAttr.IsValid( cell.s ) ) ? cell.internals : -1;
				if ( xfno < 0 ) {
					xfno = sheetData.worksheet.sheetData.GetRowXfNo( this.sy );
				}
				if ( xfno < 0 ) {
					xfno = sheetData.GetColXfNo( this.sx );
				}
				return xfno < 0 ? 0 : xfno;
			}
			set {
				if ( this.bookInfo == null ) { this.errorNo = ErrorNo.NotOpen; return; }
				if ( value < 0 || value >= this.bookInfo.xlsxBookData.GetXfCount() ) { this.errorNo = ErrorNo.Attr; return; }
				this.attrNo = value;
				this.errorNo = ErrorNo.None;
			}
		}

		//**********
		//¶ メソッド
		//**********
		internal void Cell( string c ) {
			this.Cell( c, 0, 0 );
		}

		/// <summary>The range named by c, moved cx columns right and cy rows down.</summary>
		internal void Cell( string c, int cx, int cy ) {
			int x1 = 0, y1 = 0, x2 = 0, y2 = 0, f1 = 0, f2 = 0;
			if ( !XlsxShared.A1toXYW( c, ref x1, ref y1, ref x2, ref y2, ref f1, ref f2 ) ) {
				this.Select( -1, -1, -1, -1 );
				return;
			}
			this.Select( x1 + cx, y1 + cy, x2 + cx, y2 + cy );
		}

		internal void Pos( int sx, int sy ) {
			this.Select( sx, sy, sx, sy );
		}

		internal void Pos( int sx, int sy, int ex, int ey ) {
			this.Select( sx, sy, ex, ey );
		}

		/// <summary>An invalid attrNo writes nothing.</summary>
		internal void Value2( object value, int attrNo ) {
			this.AttrNo = attrNo;
			if ( this.errorNo != ErrorNo.None ) { return; }
			this.Value = value;
		}

		/// <summary>
		/// Writes a DataTable from the top-left cell of the selection: table row i to sheet row
		/// sy + i, column j to sheet column sx + j. A DBNull leaves its cell out.
		/// </summary>
		internal void SetDataSource( object dataSource ) {
			if ( this.bookInfo == null ) { this.errorNo = ErrorNo.NotOpen; return; }
			DataTable table = dataSource as DataTable;
			if ( table == null ) { this.errorNo = ErrorNo.DataKind; return; }
			if ( !this.selectValid ) { this.errorNo = ErrorNo.Locate; return; }
			for ( int i = 0; i < table.Rows.Count; i++ ) {
				for ( int j = 0; j < table.Columns.Count; j++ ) {
					object value = table.Rows[i][j];
					if ( value == DBNull.Value ) { continue; }
					XlsxCellValue cellValue = this.ToCellValue( value );
					if ( cellValue == null ) { this.errorNo = ErrorNo.DataKind; return; }
					if ( !this.WriteCell( this.sx + j, this.sy + i, cellValue ) ) { return; }
				}
			}
			this.errorNo = ErrorNo.None;
		}

		/// <summary>
		/// A new book of sheetCount sheets "Sheet1".."SheetN" in the layout of version, saved to
		/// fileName at CloseBook(true). Returns 0, or -1 on failure.
		/// </summary>
		internal int CreateBook( string fileName, int sheetCount, xlsxVersion version ) {
			if ( this.bookInfo != null ) { this.errorNo = ErrorNo.DupOpen; return -1; }
			if ( string.IsNullOrEmpty( fileName ) ) { this.errorNo = ErrorNo.InvalidFileName; return -1; }
			if ( sheetCount < 1 ) { this.errorNo = ErrorNo.Param; return -1; }
			if ( !this.CanCreateTemporaryFile() ) { this.errorNo = ErrorNo.TempCreate; return -1; }

			XlsxZip xlsxZip = new XlsxZip();
			xlsxZip.temporaryPath = this.temporaryPath;
			XlsxBookData xlsxBookData = new XlsxBookData();
			xlsxBookData.refAttrMode = this.refAttrMode;
			ErrorNo result = ErrorNo.None;
			try {
				xlsxZip.CreateXmlx( (int)version );
				if ( !xlsxBookData.GetElementData( xlsxZip ) ) { result = ErrorNo.Internal; }
				for ( int i = 0; result == ErrorNo.None && i < sheetCount; i++ ) {
					if ( !xlsxBookData.CreateNewSheet( null, -1, null ) ) { result = ErrorNo.Internal; }
				}
			} catch ( IOException ) {
				result = ErrorNo.TempCreate;
			}
			if ( result != ErrorNo.None ) {
				xlsxBookData.Dispose();
				xlsxZip.Dispose();
				this.errorNo = result;
				return -1;
			}
			return this.Open( xlsxZip, xlsxBookData, fileName, OpenMode.Create );
		}

		/// <summary>
		/// Reads templateName, or fileName itself when there is no template, and saves it to
		/// fileName at CloseBook(true). Returns 0, or -1 on failure.
		/// </summary>
		internal int OpenBook( string fileName, string templateName ) {
			if ( this.bookInfo != null ) { this.errorNo = ErrorNo.DupOpen; return -1; }
			if ( string.IsNullOrEmpty( fileName ) ) { this.errorNo = ErrorNo.InvalidFileName; return -1; }
			string sourceName = string.IsNullOrEmpty( templateName ) ? fileName : templateName;
			if ( !File.Exists( sourceName ) ) { this.errorNo = ErrorNo.CannotOpen; return -1; }
			if ( !this.CanCreateTemporaryFile() ) { this.errorNo = ErrorNo.TempCreate; return -1; }

			XlsxZip xlsxZip = new XlsxZip();
			xlsxZip.temporaryPath = this.temporaryPath;
			XlsxBookData xlsxBookData = new XlsxBookData();
			xlsxBookData.refAttrMode = this.refAttrMode;
			ErrorNo result = ErrorNo.None;
			try {
				if ( !xlsxZip.LoadXmlx( sourceName, null ) ) {
					result = ErrorNo.CannotOpen;
				} else if ( !xlsxBookData.GetElementData( xlsxZip ) ) {
					result = ErrorNo.Document;
				} else {
					int worksheetCount = 0;
					foreach ( XlsxSheetData sheetData in xlsxBookData.sheetDataList ) {
						// A chart sheet has no worksheet part and stays unbound.
						if ( sheetData.xmlsEntry == null ) { continue; }
						sheetData.xmlsEntry.refAttrMode = this.refAttrMode;
						sheetData.xmlsEntry.writeCellUnit = xlsxBookData.writeCellUnit;
						if ( !sheetData.GetElementData( sheetData.xmlsEntry ) ) { continue; }
						xlsxBookData.LinkOfSheetInfo( sheetData );
						sheetData.name = sheetData.sheet.name.value;
						xlsxBookData.SortedAddChild( sheetData, xlsxBookData.searchTable );
						worksheetCount++;
					}
					if ( worksheetCount == 0 ) { result = ErrorNo.NotSheet; }
				}
			} catch ( XmlException ) {
				result = ErrorNo.Document;
			} catch ( IOException ) {
				result = ErrorNo.TempCreate;
			}
			if ( result != ErrorNo.None ) {
				xlsxBookData.Dispose();
				xlsxZip.Dispose();
				this.errorNo = result;
				return -1;
			}
			return this.Open( xlsxZip, xlsxBookData, fileName, string.IsNullOrEmpty( templateName ) ? OpenMode.Overlay : OpenMode.ReadWrite );
		}

		/// <summary>
		/// true writes the parts and the file; false discards them. Either way the book and its
		/// temporary files are gone afterwards.
		/// </summary>
		internal void CloseBook( bool closeMode ) {
			if ( this.bookInfo == null ) { this.errorNo = ErrorNo.NotOpen; return; }
			this.errorNo = ErrorNo.None;
			if ( closeMode ) {
				try {
					if ( !this.bookInfo.xlsxBookData.SetElementData() ) {
						this.errorNo = ErrorNo.Write;
					} else if ( !this.bookInfo.xlsxZip.SaveXmlx( this.bookInfo.fileName ) ) {
						this.errorNo = ErrorNo.Create;
					}
				} catch ( IOException ) {
					this.errorNo = ErrorNo.Write;
				} catch ( InvalidOperationException ) {
					// A sheet whose XML writer failed on a cell can't be finished.
					this.errorNo = ErrorNo.Write;
				} catch ( UnauthorizedAccessException ) {
					this.errorNo = ErrorNo.Create;
				}
			}
			this.bookInfo.xlsxBookData.Dispose();
			this.bookInfo.xlsxZip.Dispose();
			this.bookInfo = null;
			this.Select( -1, -1, -1, -1 );
		}

		//**********
		// Private
		//**********
		private XlsxBookInfo bookInfo;
		private ErrorNo errorNo = ErrorNo.None;
		private bool refAttrMode = false;
		private string temporaryPath = "";
		private bool selectValid = false;
		private int sx = -1;
		private int sy = -1;
		private int ex = -1;
		private int ey = -1;
		private int attrNo = -1;

		private int Open( XlsxZip xlsxZip, XlsxBookData xlsxBookData, string fileName, OpenMode openMode ) {
			this.bookInfo = new XlsxBookInfo();
			this.bookInfo.xlsxZip = xlsxZip;
			this.bookInfo.xlsxBookData = xlsxBookData;
			this.bookInfo.fileName = fileName;
			this.bookInfo.openMode = openMode;
			// The first worksheet is current: a chart sheet before it can't be written to.
			for ( int i = 0; i < xlsxBookData.GetSheetCount(); i++ ) {
				if ( xlsxBookData.SelectSheet( i ) != null ) {
					this.bookInfo.sheetNo = i;
					this.bookInfo.xlsxSheetData = xlsxBookData.SelectSheet( i );
					break;
				}
			}
			this.Select( -1, -1, -1, -1 );
			this.errorNo = ErrorNo.None;
			return 0;
		}

		/// <summary>Records the range; one outside A1:XFD1048576 is refused by the write.</summary>
		private void Select( int sx, int sy, int ex, int ey ) {
			this.sx = sx;
			this.sy = sy;
			this.ex = ex;
			this.ey = ey;
			this.selectValid = 0 <= sx && sx <= ex && ex <= XlsxShared.MaxColumn
				&& 0 <= sy && sy <= ey && ey <= XlsxShared.MaxRow;
			this.attrNo = -1;
		}

		private bool WriteCell( int x, int y, XlsxCellValue cellValue ) {
			if ( x > XlsxShared.MaxColumn || y > XlsxShared.MaxRow ) { this.errorNo = ErrorNo.Locate; return false; }
			CT_sheetData sheetData = this.bookInfo.xlsxSheetData.worksheet.sheetData;
			// The sheet is streamed: a cell at or before the last one written can't be written.
			int lastX = 0, lastY = 0;
			if ( sheetData.GetLastWritePos( ref lastX, ref lastY ) && ( y < lastY || ( y == lastY && x <= lastX ) ) ) {
				this.errorNo = ErrorNo.Locate;
				return false;
			}
			try {
				if ( sheetData.WriteValue( x, y, cellValue ) ) { return true; }
			} catch ( InvalidOperationException ) {
				// The sheet's XML writer failed on an earlier cell and takes nothing more.
			}
			this.errorNo = ErrorNo.Write;
			return false;
		}

		/// <summary>The value as WriteValue takes it, or null for a type it can't write.</summary>
		private XlsxCellValue ToCellValue( object value ) {
			XlsxCellValue cellValue = new XlsxCellValue();
			cellValue.xfno = this.attrNo;
			if ( value is int || value is short || value is byte ) {
				cellValue.valueType = XlsxCellValueType.Long;
				cellValue.lVal = Convert.ToInt32( value );
			} else if ( value is long ) {
				cellValue.valueType = XlsxCellValueType.Int64;
				cellValue.i64Val = (long)value;
			} else if ( value is double || value is decimal ) {
				cellValue.valueType = XlsxCellValueType.Double;
				cellValue.dblVal = Convert.ToDouble( value );
			} else if ( value is float ) {
				// Through its shortest text, so 1.1f is written as 1.1 and not as 1.10000002384186.
				cellValue.valueType = XlsxCellValueType.Double;
				cellValue.dblVal = double.Parse( ( (float)value ).ToString( "R", CultureInfo.InvariantCulture ), CultureInfo.InvariantCulture );
			} else if ( value is string ) {
				cellValue.valueType = XlsxCellValueType.String;
				cellValue.s = (string)value;
			} else if ( value is DateTime ) {
				cellValue.valueType = XlsxCellValueType.DateString;
				cellValue.s = ( (DateTime)value ).ToString( "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture );
			} else {
				return null;
			}
			return cellValue;
		}

		/// <summary>The temporary folder of the next book must take a file.</summary>
		private bool CanCreateTemporaryFile() {
			TemporaryFile probe = new TemporaryFile( this.temporaryPath );
			try {
				probe.Create( false );
				return true;
			} catch ( IOException ) {
				return false;
			} catch ( UnauthorizedAccessException ) {
				return false;
			} finally {
				probe.Dispose();
			}
		}
	}
}
