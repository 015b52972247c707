// SKELETON: replaced by src/Xlsx/FormulaCtrl.cs; delete when done.
using System;
namespace JalvoRia.Xlsx
{
	internal class FormulaCtrl
	{
		internal bool isModify;
		internal void AnalysString(string formula, XlsxSheetData sheetData, object option) { }
		internal void FlashString(ref string formula) { }
		internal bool ChangeCtrlAddress(int targetSheetId, int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount, bool absoluteChange, bool isChangeRefSheet) { throw new NotImplementedException(); }
		internal bool ChangeSheetName(int targetSheetId) { throw new NotImplementedException(); }
	}
}
