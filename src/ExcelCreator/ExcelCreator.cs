using System;

namespace JalvoRia.ExcelCreator
{
	/// <summary>
	/// The error codes of the component. None is no error; each other name has a message of the
	/// same name in the resources.
	/// </summary>
	public enum ErrorNo
	{
		None = 0,
		CannotOpen,
		FileHandle,
		NotOpen,
		SheetNo,
		Write,
		Action,
		DataKind,
		ErrorValue,
		ComboFile,
		Clear,
		Copy,
		Paste,
		Insert,
		Delete,
		Length,
		Locate,
		Attr,
		Param,
		NoData,
		EndOfData,
		VarPoint,
		BreakCount,
		InternalMemory,
		Memory,
		Internal,
		Function,
		DupOpen,
		NotSheet,
		SaveAbort,
		NotVariable,
		Version,
		SaveStream,
		SaveDelete,
		Create,
		TempCreate,
		TempOpen,
		Stream,
		Protect,
		Mutex,
		MaxFileName,
		InvalidFileName,
		EmbedFile,
		Document,
	}

	/// <summary>
	/// The layout of a new book. The names ending in T are the Strict variants.
	/// </summary>
	public enum xlsxVersion
	{
		Xlsx2007 = 2007,
		Xlsx2010 = 2010,
		Xlsx2013 = 2013,
		Xlsx2016 = 2016,
		Xlsx2019 = 2019,
		Xlsx2013T = 12013,
		Xlsx2016T = 12016,
		Xlsx2019T = 12019,
	}

	/// <summary>
	/// Whether the variable keyword and insert mode are shared by every book or kept per book.
	/// </summary>
	public enum VarNameMode
	{
		Shared,
		Individual,
		Exclusive,
	}

	/// <summary>
	/// The data of the Error event: the code of the failure.
	/// </summary>
	public class CreatorErrorEventArgs : EventArgs
	{
		private ErrorNo errorNo;

		public CreatorErrorEventArgs(ErrorNo errorNo)
		{
			this.errorNo = errorNo;
		}

		public ErrorNo ErrorNo
		{
			get { return this.errorNo; }
		}
	}

	public delegate void CreatorErrorEventHandler(object sender, CreatorErrorEventArgs e);
}
