using System;
using System.Text;

namespace JalvoRia.Xlsx
{
	/// <summary>
	/// Cell names and the text rules that the parts share. Positions are zero-based: "A1" is
	/// x 0, y 0, and the last cell of a sheet, "XFD1048576", is x 16383, y 1048575.
	/// </summary>
	internal static class XlsxShared
	{
		internal const int MaxColumn = 16383;
		internal const int MaxRow = 1048575;

		/// <summary>
		/// The name of the cell at (x, y), such as "B3" for x 1, y 2.
		/// </summary>
		internal class Cells
		{
			private int x;
			private int y;

			public Cells(int x, int y)
			{
				this.x = x;
				this.y = y;
			}

			internal string GetName()
			{
				StringBuilder column = new StringBuilder();
				for (int n = x + 1; n > 0; n = (n - 1) / 26) {
					column.Insert(0, (char)('A' + (n - 1) % 26));
				}
				return column.ToString() + (y + 1).ToString();
			}
		}

		/// <summary>
		/// Reads a cell name such as "B3" or "$B$3". flg gets 1 for a '$' before the column and 2
		/// for one before the row. False for anything that is no cell of a sheet.
		/// </summary>
		internal static bool A1toXY(string a1, ref int x, ref int y, ref int flg)
		{
			if (a1 == null) return false;
			int i = 0;
			int mark = 0;
			if (i < a1.Length && a1[i] == '$') {
				mark |= 1;
				i++;
			}
			int column = 0;
			int start = i;
			while (i < a1.Length && i - start < 3 && char.IsAsciiLetter(a1[i])) {
				column = column * 26 + (char.ToUpperInvariant(a1[i]) - 'A' + 1);
				i++;
			}
			if (i == start) return false;
			if (i < a1.Length && a1[i] == '$') {
				mark |= 2;
				i++;
			}
			int row = 0;
			start = i;
			while (i < a1.Length && i - start < 7 && char.IsAsciiDigit(a1[i])) {
				row = row * 10 + (a1[i] - '0');
				i++;
			}
			if (i == start || i != a1.Length) return false;
			if (column - 1 > MaxColumn || row < 1 || row - 1 > MaxRow) return false;
			x = column - 1;
			y = row - 1;
			flg = mark;
			return true;
		}

		/// <summary>
		/// Reads a cell name or a range such as "A1:C3". A single cell gives ex = sx and ey = sy;
		/// sflg and eflg are the '$' marks of the two corners, as A1toXY gives them.
		/// </summary>
		internal static bool A1toXYW(string a1, ref int sx, ref int sy, ref int ex, ref int ey, ref int sflg, ref int eflg)
		{
			if (a1 == null) return false;
			int colon = a1.IndexOf(':');
			if (colon < 0) {
				if (!A1toXY(a1, ref sx, ref sy, ref sflg)) return false;
				ex = sx;
				ey = sy;
				eflg = sflg;
				return true;
			}
			int x1 = 0, y1 = 0, f1 = 0, x2 = 0, y2 = 0, f2 = 0;
			if (!A1toXY(a1.Substring(0, colon), ref x1, ref y1, ref f1)) return false;
			if (!A1toXY(a1.Substring(colon + 1), ref x2, ref y2, ref f2)) return false;
			sx = x1;
			sy = y1;
			sflg = f1;
			ex = x2;
			ey = y2;
			eflg = f2;
			return true;
		}

		/// <summary>
		/// 0 for a name that a sheet can't take: empty, over 31 characters, or holding one of
		/// [ ] : * ? / \. 1 otherwise.
		/// </summary>
		internal static int CheckSheetName(string name)
		{
			if (string.IsNullOrEmpty(name) || name.Length > 31) return 0;
			if (name.IndexOfAny(new char[] { '[', ']', ':', '*', '?', '/', '\\' }) >= 0) return 0;
			return 1;
		}

		/// <summary>
		/// Writes the control characters that XML can't hold as the file format escapes them, so
		/// "a\u0001b" becomes "a_x0001_b". Tab, line feed and carriage return stay as they are.
		/// </summary>
		internal static string GetControlString(string s)
		{
			if (string.IsNullOrEmpty(s)) return s;
			StringBuilder sb = null;
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				bool control = (c < 0x20 && c != '\t' && c != '\n' && c != '\r') || c == 0xFFFE || c == 0xFFFF;
				if (control) {
					if (sb == null) sb = new StringBuilder(s, 0, i, s.Length + 16);
					sb.AppendFormat("_x{0:X4}_", (int)c);
				} else if (sb != null) {
					sb.Append(c);
				}
			}
			return sb == null ? s : sb.ToString();
		}
	}
}
