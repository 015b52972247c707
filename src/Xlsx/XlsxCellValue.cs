namespace JalvoRia.Xlsx
{
	/// <summary>
	/// One cell's value as it is written or read: valueType says which field holds it. xfno is
	/// the cell's style index, negative for none.
	/// </summary>
	internal class XlsxCellValue
	{
		internal XlsxCellValueType valueType = XlsxCellValueType.Clear;
		internal int xfno = -1;
		internal int lVal;
		internal long i64Val;
		internal double dblVal;
		internal string s;
		internal string strVal;
		internal bool isNonValueTag;

		public XlsxCellValue()
		{
		}
	}

	/// <summary>
	/// A reference split into its sheet and its corners. sheetNo is -1 when no sheet is named or
	/// the name is not found.
	/// </summary>
	internal class XlsxRefValue
	{
		internal int sheetNo = -1;
		internal bool isInvalidSheetName;
		internal int sx;
		internal int sy;
		internal int ex;
		internal int ey;
		internal int sflg;
		internal int eflg;

		public XlsxRefValue()
		{
		}
	}
}
