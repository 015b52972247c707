/*
 * Wraps an ExpressCore object, which does the spreadsheet work, in a designer component. Most
 * public members pass their call to the core and then give the core's ErrorNo to SetError, which
 * stores it and raises the Error event when it is not the zero value. Cell and Pos first select a
 * location on the core and then return one shared Cell object; that object's setters write to the
 * current selection and report errors through the parent component. hBook and errorNo are the
 * component's only state of its own, and the core and Cell exist only when the constructor ran
 * Initialize. XlsxBookInfo only groups per-book fields.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator.Xlsx {
	//*************************************************************************
	//
	//   Ｃｒｅａｔｏｒ
	//
	/// <summary>
	/// ExcelFileを作成するComponent
	/// </summary>
	//
	//*************************************************************************
	//=========================================================================
	/// <include file='..\Document.xml' path='doc/CreatorExpress/*'/>
	//=========================================================================
	[ToolboxBitmap( typeof( CreatorExpress ), "Express.16.v10.bmp" )]
	public class CreatorExpress : System.ComponentModel.Component {

		/// <include file='..\Document.xml' path='doc/CreatorExpress/Error/*'/>
		public event CreatorErrorEventHandler Error;

		/// <summary>
		/// Errorイベントを起こすメソッド
		/// </summary>
		/// <param name="e">イベントハンドラのデリゲートに
		///                 渡すCreatorErrorEventArgsクラスのインスタンス
		/// </param>
		protected virtual void OnError( CreatorErrorEventArgs e ) {
			// Handlers run only when at least one is attached; with none, the error code is still
			// stored by SetError and can be read from ErrorNo.
			if ( Error != null ) {
				Error( this, e );
			}
		}
		/// <include file='..\Document.xml' path='doc/CreatorExpress/Component/*'/>
		public CreatorExpress() {
			InitializeComponent();
			// Initialize creates the core and the Cell; if it is skipped, both fields stay null
			// and any forwarding member would throw NullReferenceException.
			if ( !DesignMode ) {
				Initialize();
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="container">IContainerインターフェイス</param>
		public CreatorExpress( System.ComponentModel.IContainer container ) {
			// Adding to the container means that disposing the container also disposes this
			// component.
			container.Add( this );
			InitializeComponent();
			if ( !DesignMode ) {
				Initialize();
			}
		}

		/// <summary>
		/// Created by InitializeComponent and released in Dispose.
		/// </summary>
		private IContainer components;

		//**********
		//¶ プロパティ
		/// <summary>プロパティ</summary>
		//**********
		/// <include file='..\Document.xml' path='doc/CreatorExpress/property_Set_SheetNo/*'/>
		[Browsable( false )]
		public int SheetNo {
			// The property is write-only, so a bad sheet number shows up only through SetError, as
			// an ErrorNo value and an Error event.
			set {
				this.expressCore.SheetNo = value;
				this.SetError( this.expressCore.ErrorNo );
			}
		}

		/// <summary>ResourceCultureプロパティ</summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public System.Globalization.CultureInfo ResourceCulture {
			set {
				// Resources.Culture is static, so this changes the language of ErrorMessage for
				// every instance, not just this one.
				Properties.Resources.Culture = value;
			}
		}

		/// <include file='..\Document.xml' path='doc/CreatorExpress/property_Get_ErrorNo/*'/>
		[Browsable( false )]
		public ErrorNo ErrorNo {
			get { return this.errorNo; }
		}
		/// <include file='..\Document.xml' path='doc/CreatorExpress/property_Get_ErrorMessage/*'/>
		[Browsable( false )]
		public string ErrorMessage {
			// None gives an empty string; a code with no case here falls to the default message.
			get {
				string ret = "";
				switch ( this.errorNo ) {
					case ErrorNo.None:           break; //None
					case ErrorNo.CannotOpen:     ret = Properties.Resources.CannotOpen; break; //CannotOpen
					case ErrorNo.FileHandle:     ret = Properties.Resources.FileHandle; break; //FileHandle
					case ErrorNo.NotOpen:        ret = Properties.Resources.NotOpen; break; //NotOpen
					case ErrorNo.SheetNo:        ret = Properties.Resources.SheetNo; break; //SheetNo
					case ErrorNo.Write:          ret = Properties.Resources.Write; break; //Write
					case ErrorNo.Action:         ret = Properties.Resources.Action; break; //Action
					case ErrorNo.DataKind:       ret = Properties.Resources.DataKind; break; //DataKind
					case ErrorNo.ErrorValue:     ret = Properties.Resources.ErrorValue; break; //ErrorValue
					case ErrorNo.ComboFile:      ret = Properties.Resources.ComboFile; break; //ComboFile
					case ErrorNo.Clear:          ret = Properties.Resources.Clear; break; //Clear
					case ErrorNo.Copy:           ret = Properties.Resources.Copy; break; //Copy
					case ErrorNo.Paste:          ret = Properties.Resources.Paste; break; //Paste
					case ErrorNo.Insert:         ret = Properties.Resources.Insert; break; //Insert
					case ErrorNo.Delete:         ret = Properties.Resources.Delete; break; //Delete
					case ErrorNo.Length:         ret = Properties.Resources.Length; break; //Length
					case ErrorNo.Locate:         ret = Properties.Resources.Locate; break; //Locate
					case ErrorNo.Attr:           ret = Properties.Resources.Attr; break; //Attr
					case ErrorNo.Param:          ret = Properties.Resources.Param; break; //Param
					case ErrorNo.NoData:         ret = Properties.Resources.NoData; break; //NoData
					case ErrorNo.EndOfData:      ret = Properties.Resources.EndOfData; break; //EndOfData
					case ErrorNo.VarPoint:       ret = Properties.Resources.VarPoint; break; //VarPoint
					case ErrorNo.BreakCount:     ret = Properties.Resources.BreakCount; break; //BreakCount
					case ErrorNo.InternalMemory: ret = Properties.Resources.InternalMemory; break; //InternalMemory
					case ErrorNo.Memory:         ret = Properties.Resources.Memory; break; //Memory
					case ErrorNo.Internal:       ret = Properties.Resources.Internal; break; //Internal
					case ErrorNo.Function:       ret = Properties.Resources.Function; break; //Function
					case ErrorNo.DupOpen:        ret = Properties.Resources.DupOpen; break; //DupOpen
					case ErrorNo.NotSheet:       ret = Properties.Resources.NotSheet; break; //NotSheet
					case ErrorNo.SaveAbort:      ret = Properties.Resources.SaveAbort; break; //SaveAbort
					case ErrorNo.NotVariable:    ret = Properties.Resources.NotVariable; break; //NotVariable
					case ErrorNo.Version:        ret = Properties.Resources.Version; break; //Version
					case ErrorNo.SaveStream:     ret = Properties.Resources.SaveStream; break; //SaveStream
					case ErrorNo.SaveDelete:     ret = Properties.Resources.SaveDelete; break; //SaveDelete
					case ErrorNo.Create:         ret = Properties.Resources.Create; break; //Create
					case ErrorNo.TempCreate:     ret = Properties.Resources.TempCreate; break; //TempCreate
					case ErrorNo.TempOpen:       ret = Properties.Resources.TempOpen; break; //TempOpen
					case ErrorNo.Stream:         ret = Properties.Resources.Stream; break; //Stream
					case ErrorNo.Protect:        ret = Properties.Resources.Protect; break; //Protect
					case ErrorNo.Mutex:          ret = Properties.Resources.Mutex; break; //Mutex
					case ErrorNo.MaxFileName:    ret = Properties.Resources.MaxFileName; break; //MaxFileName
					case ErrorNo.InvalidFileName:ret = Properties.Resources.InvalidFileName; break; //InvalidFileName
					case ErrorNo.EmbedFile:      ret = Properties.Resources.EmbedFile; break; //EmbedFile
					case ErrorNo.Document:       ret = Properties.Resources.Document; break; //Document
					default: ret = "エラーメッセージが取得できません。"; break;
				}
				// ResourceManager lookups return null when the current culture has no such entry,
				// so the same fixed message is used then.
				if ( ret == null ) {
					ret = "エラーメッセージが取得できません。";
				}
				return ret;
			}
		}

		/// <summary>一時ファイル保存フォルダのパス名</summary>
		[Browsable( false )]
		public string TemporaryPath {
			get { return this.temporaryPath; }
			// The chained assignment gives the core and the local field the same path; the getter
			// reads only the local copy.
			set { this.expressCore.TemporaryPath = this.temporaryPath = value; }
		}

		/// <summary>
		/// 数式の参照セルを関数で取得するモード
		/// true  : 関数を使用する
		/// false : 成分値を参照する
		/// </summary>
		public bool RefAttrMode {
			// Neither accessor calls SetError, so ErrorNo keeps whatever the last reporting call
			// left.
			get { return this.expressCore.RefAttrMode; }
			set { this.expressCore.RefAttrMode = value; }
		}

		//**********
		//¶ メソッド
		//**********

		/// <summary>Cell情報</summary>
		[Browsable( false )]
		public Cell Cell( string c ) {
			// Every overload returns the same Cell instance, so writing through an older reference
			// after a new selection hits the new location, not the old one.
			this.expressCore.Cell( c );
			return this.cell;
		}
		/// <summary>Cell情報</summary>
		[Browsable( false )]
		public Cell Cell( string c, int cx, int cy ) {
			// Same shared Cell as the single-string overload; only the selection made on the core
			// differs.
			this.expressCore.Cell( c, cx, cy );
			return this.cell;
		}
		/// <summary>Pos情報</summary>
		[Browsable( false )]
		public Cell Pos( int sx, int sy ) {
			this.expressCore.Pos( sx, sy );
			return this.cell;
		}
		/// <summary>Pos情報</summary>
		[Browsable( false )]
		public Cell Pos( int sx, int sy, int ex, int ey ) {
			this.expressCore.Pos( sx, sy, ex, ey );
			return this.cell;
		}

		/// <summary>データソースの設定</summary>
		/// <param name="dataSource">データソース</param>
		public void SetDataSource( object dataSource ) {
			// No SetError follows, so a failure here does not change ErrorNo or raise Error.
			this.expressCore.SetDataSource( dataSource );
		}
		/// <include file='..\Document.xml' path='doc/CreatorExpress/Create/*'/>
		public int CreateBook( string fileName, int sheetCount, xlsxVersion version ) {
			// The core's handle is kept as the open-book marker. A negative value leaves the
			// component treated as having no book, which CloseBook checks. A second book is
			// refused while the first stays open, so then the first one's handle is kept.
			int handle = this.expressCore.CreateBook( fileName, sheetCount, version );
			if ( this.expressCore.ErrorNo != ErrorNo.DupOpen ) { this.hBook = handle; }
			this.SetError( this.expressCore.ErrorNo );
			return handle;
		}
		/// <include file='..\Document.xml' path='doc/CreatorExpress/Open/*'/>
		public int OpenBook( string fileName, string templateName ) {
			int handle = this.expressCore.OpenBook( fileName, templateName );
			// Same handle rule as CreateBook: a duplicate-open refusal keeps the first book's
			// handle.
			if ( this.expressCore.ErrorNo != ErrorNo.DupOpen ) { this.hBook = handle; }
			this.SetError( this.expressCore.ErrorNo );
			return handle;
		}

		/// <include file='..\Document.xml' path='doc/CreatorExpress/Close/*'/>
		public void CloseBook( bool closeMode ) {
			// With no recorded book the call does nothing: the core is not called and ErrorNo
			// stays as it was.
			if ( this.hBook < 0 ) { return; }
			//----------
			this.hBook = -1;
			//----------
			this.expressCore.CloseBook( closeMode );
			// The handle is cleared before the core closes, so the component treats the book as
			// closed even if this reports an error.
			this.SetError( this.expressCore.ErrorNo );
		}

		/// <summary>
		/// Lets Cell reach the core without making it public.
		/// </summary>
		internal ExpressCore ExpressCore {
			get { return this.expressCore; }
		}
		/// <summary>
		/// The code is stored even when it is the zero value, so a successful call clears the
		/// previous error; only non-zero codes reach the Error event.
		/// </summary>
		internal void SetError( ErrorNo errorNo ) {
			this.errorNo = errorNo;
			if ( this.errorNo != 0 ) {
				CreatorErrorEventArgs e = new CreatorErrorEventArgs( this.errorNo );
				OnError( e );
			}
		}

		//**********
		// Private
		//**********
		int hBook = -1;
		/// <summary>
		/// Empty until TemporaryPath is set; the core receives a value only through that setter.
		/// </summary>
		private string temporaryPath = "";
		private ExpressCore expressCore;
		/// <summary>
		/// One instance per component, handed out by Cell and Pos.
		/// </summary>
		private Cell cell;
		/// <summary>
		/// Starts at the enum's zero value, so ErrorNo reads that value before any call reports.
		/// </summary>
		private ErrorNo errorNo;
		/// <summary>
		/// Checks DesignMode a second time, so calling it in design mode leaves the core and Cell
		/// null.
		/// </summary>
		private void Initialize() {
			if ( !DesignMode ) {
				this.expressCore = new ExpressCore( 800912677 );
				this.cell = new Cell( this );
			}
		}
		/// <summary>
		/// アンマネージ リソースの解放およびオプションでマネージ リソースを解放します
		/// </summary>
		/// <param name="disposing">
		/// アンマネージ リソースもマネージ リソースを解放する場合は true、
		/// アンマネージ リソースだけを解放する場合は false
		/// </param>
		protected override void Dispose( bool disposing ) {
			if ( disposing ) {
				if ( this.components != null ) this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region VS Components code
		/// <summary>
		/// Creates the container that Dispose releases.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion

	} //CreatorExpressの終わり

	/// <summary>
	/// Holds no location of its own; every read or write applies to whatever the parent's core last
	/// selected through Cell or Pos.
	/// </summary>
	public class Cell {
		private CreatorExpress parentComponent;
		public Cell( CreatorExpress parent ) {
			this.parentComponent = parent;
		}
		public object Value {
			set {
				// The value goes to the core's current selection, and the core's resulting code is
				// passed straight to the parent's SetError.
				this.parentComponent.ExpressCore.Value = value;
				this.parentComponent.SetError( this.parentComponent.ExpressCore.ErrorNo );
			}
		}
		/// <summary>
		/// Like the Value setter but also passes an attribute number to the core; errors are
		/// reported the same way.
		/// </summary>
		public void Value2( object value, int attrNo ) {
			this.parentComponent.ExpressCore.Value2( value, attrNo );
			this.parentComponent.SetError( this.parentComponent.ExpressCore.ErrorNo );
		}
		public int AttrNo {
			get {
				// Even a read goes through SetError, so reading AttrNo can raise the Error event
				// and clears ErrorNo on success.
				int ret = this.parentComponent.ExpressCore.AttrNo;
				this.parentComponent.SetError( this.parentComponent.ExpressCore.ErrorNo );
				return ret;
			}
			set {
				// The write goes to the current selection, and its result code is reported through
				// the parent like any other write.
				this.parentComponent.ExpressCore.AttrNo = value;
				this.parentComponent.SetError( this.parentComponent.ExpressCore.ErrorNo );
			}
		}
	}


    /// <summary>
    /// A plain group of per-book fields with only a parameterless constructor; every field starts
    /// as null, zero or false until something assigns it.
    /// </summary>
    internal class XlsxBookInfo {
        internal XlsxZip xlsxZip;
        internal XlsxBookData xlsxBookData;
        internal XlsxSheetData xlsxSheetData;
        internal OpenMode openMode;
        internal int sheetNo;
        internal string fileName;
        internal string embedName;
        internal string defaultFontName;
        internal double defaultFontPoint;
        internal int defaultColWidth;
        internal int defaultCharWidth;
        internal System.IO.Stream outStream;
        internal bool fullCalcOnLoad;
        public XlsxBookInfo() { }

    }

	//******************************************************************
	//        CreatorExpressの終わり
	//******************************************************************


}
