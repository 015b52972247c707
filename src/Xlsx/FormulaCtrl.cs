using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace JalvoRia.Xlsx
{
	/// <summary>
	/// A cell formula (without the leading '=') held as tokens, so that references can be moved or
	/// pointed at a renamed sheet while every other part of the text comes back as it was read.
	/// A range such as A1:B2, A:C or 1:3 is one ETC token.
	/// </summary>
	internal class FormulaCtrl
	{
		private enum RefKind { None, Cells, Columns, Rows }

		private class Token
		{
			internal string text;
			internal FormulaTypes type;
			internal RefKind kind = RefKind.None;
			internal bool isRange;
			internal int sx, sy, ex, ey;
			internal int sflg, eflg;
			internal int sheetToken = -1;
			internal int sheetId = -1;

			internal Token(string text, FormulaTypes type)
			{
				this.text = text;
				this.type = type;
			}
		}

		private const string OperatorChars = "+-*/^&=<>%(),;:!{}";
		private static readonly string[] errorNames = {
			"#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A", "#GETTING_DATA",
			"#SPILL!", "#CALC!", "#FIELD!", "#BLOCKED!", "#UNKNOWN!", "#BUSY!", "#CONNECT!",
			"#EXTERNAL!", "#PYTHON!", "#TIMEOUT!" };
		private static readonly Regex r1c1Name = new Regex("^([Rr][0-9]*([Cc][0-9]*)?|[Cc][0-9]*)$");

		internal bool isModify;
		private List<Token> tokens = new List<Token>();
		private XlsxBookData bookData;

		internal void AnalysString(string formula, XlsxSheetData sheetData, object option)
		{
			tokens.Clear();
			isModify = false;
			bookData = sheetData != null ? sheetData.xlsxBookData : null;
			if (formula == null) return;

			List<Token> raw = Split(formula);
			for (int i = 0; i < raw.Count; i++) {
				Token t = raw[i];
				if (t.type == FormulaTypes.ETC) {
					if (i + 2 < raw.Count && IsOperator(raw[i + 1], ":") && raw[i + 2].type == FormulaTypes.ETC
						&& !EndsName(raw, i + 3) && ReadRange(t.text, raw[i + 2].text, t)) {
						t.text = t.text + raw[i + 1].text + raw[i + 2].text;
						i += 2;
					} else if (!EndsName(raw, i + 1) && XlsxShared.A1toXY(t.text, ref t.sx, ref t.sy, ref t.sflg)) {
						t.kind = RefKind.Cells;
						t.ex = t.sx;
						t.ey = t.sy;
						t.eflg = t.sflg;
					}
				}
				tokens.Add(t);
			}
			// A space between two operands is the intersection operator, not layout.
			for (int i = 1; i + 1 < tokens.Count; i++) {
				Token prev = tokens[i - 1], next = tokens[i + 1];
				if (tokens[i].type == FormulaTypes.Space
					&& (prev.type == FormulaTypes.ETC || prev.type == FormulaTypes.Table || IsOperator(prev, ")"))
					&& (next.type == FormulaTypes.ETC || next.type == FormulaTypes.SingleQuote || IsOperator(next, "("))) {
					tokens[i].type = FormulaTypes.Operator;
				}
			}
			tokens.Add(new Token("", FormulaTypes.EOF));

			int ownId = sheetData != null && sheetData.worksheet != null ? sheetData.worksheet.ownSheetIndex : -1;
			for (int i = 0; i < tokens.Count; i++) {
				Token t = tokens[i];
				if (t.type != FormulaTypes.ETC) continue;
				if (i >= 1 && IsOperator(tokens[i - 1], "!")) {
					if (i >= 2 && (tokens[i - 2].type == FormulaTypes.ETC || tokens[i - 2].type == FormulaTypes.SingleQuote)) {
						t.sheetToken = i - 2;
						t.sheetId = PrefixSheetId(i - 2);
					}
				} else if (t.kind != RefKind.None) {
					t.sheetId = ownId;
				}
			}
		}

		internal void FlashString(ref string formula)
		{
			if (tokens.Count > 0) {
				StringBuilder sb = new StringBuilder();
				foreach (Token t in tokens) sb.Append(t.text);
				formula = sb.ToString();
			}
			isModify = false;
		}

		/// <summary>
		/// A range that only partly lies in a deleted band shrinks to what is left of it; only a
		/// reference that lies wholly in the band, or is moved off the sheet, becomes #REF!.
		/// References whose sheet could not be resolved (sheetId -1) are never changed.
		/// </summary>
		internal bool ChangeCtrlAddress(int targetSheetId, int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount, bool absoluteChange, bool isChangeRefSheet)
		{
			bool changed = false;
			foreach (Token t in tokens) {
				if (t.kind == RefKind.None || t.sheetId < 0 || t.sheetId != targetSheetId) continue;
				if (isChangeRefSheet && t.sheetToken < 0) continue;
				int sx = t.sx, sy = t.sy, ex = t.ex, ey = t.ey;
				bool valid = true;
				if (t.kind != RefKind.Rows) {
					valid = Shift(ref sx, ref ex, (t.sflg & 1) != 0, (t.eflg & 1) != 0, baseX, deleteXCount, moveXCount, absoluteChange, XlsxShared.MaxColumn);
				}
				if (valid && t.kind != RefKind.Columns) {
					valid = Shift(ref sy, ref ey, (t.sflg & 2) != 0, (t.eflg & 2) != 0, baseY, deleteYCount, moveYCount, absoluteChange, XlsxShared.MaxRow);
				}
				if (!valid) {
					t.text = "#REF!";
					t.kind = RefKind.None;
					changed = true;
					continue;
				}
				if (sx == t.sx && sy == t.sy && ex == t.ex && ey == t.ey) continue;
				t.sx = sx;
				t.sy = sy;
				t.ex = ex;
				t.ey = ey;
				t.text = RefText(t);
				changed = true;
			}
			if (changed) isModify = true;
			return changed;
		}

		internal bool ChangeSheetName(int targetSheetId)
		{
			if (bookData == null || targetSheetId < 0) return false;
			XlsxSheetData sheet = bookData.SelectSheetBySheetId(targetSheetId);
			if (sheet == null || string.IsNullOrEmpty(sheet.name)) return false;
			string name = QuoteSheetName(sheet.name);
			bool changed = false;
			foreach (Token t in tokens) {
				if (t.sheetToken < 0 || t.sheetId != targetSheetId) continue;
				Token st = tokens[t.sheetToken];
				if (st.text == name) continue;
				st.text = name;
				st.type = name[0] == '\'' ? FormulaTypes.SingleQuote : FormulaTypes.ETC;
				changed = true;
			}
			if (changed) isModify = true;
			return changed;
		}

		private static List<Token> Split(string s)
		{
			List<Token> list = new List<Token>();
			int i = 0;
			while (i < s.Length) {
				char c = s[i];
				int start = i;
				FormulaTypes type;
				if (c == '"' || c == '\'') {
					for (i++; i < s.Length; ) {
						if (s[i++] != c) continue;
						if (i < s.Length && s[i] == c) i++;
						else break;
					}
					type = c == '"' ? FormulaTypes.DoubleQuote : FormulaTypes.SingleQuote;
				} else if (c == '[') {
					for (int depth = 0; i < s.Length; ) {
						char d = s[i++];
						// ' escapes the next character inside a structured reference, e.g. [Col']1]
						if (d == '\'' && i < s.Length) i++;
						else if (d == '[') depth++;
						else if (d == ']' && --depth == 0) break;
					}
					type = FormulaTypes.Table;
				} else if (IsSpace(c)) {
					while (i < s.Length && IsSpace(s[i])) i++;
					type = FormulaTypes.Space;
				} else if (OperatorChars.IndexOf(c) >= 0) {
					i++;
					if (i < s.Length && ((c == '<' && (s[i] == '>' || s[i] == '=')) || (c == '>' && s[i] == '='))) i++;
					type = FormulaTypes.Operator;
				} else {
					i = EndOfName(s, i);
					type = FormulaTypes.ETC;
				}
				list.Add(new Token(s.Substring(start, i - start), type));
			}
			return list;
		}

		private static int EndOfName(string s, int i)
		{
			// Error values hold '!', '/' and '?', which would otherwise end the name.
			if (s[i] == '#') {
				foreach (string e in errorNames) {
					if (string.Compare(s, i, e, 0, e.Length, StringComparison.OrdinalIgnoreCase) == 0) return i + e.Length;
				}
			}
			int start = i;
			while (i < s.Length) {
				char c = s[i];
				if (c == '"' || c == '\'' || c == '[' || IsSpace(c)) break;
				if (OperatorChars.IndexOf(c) >= 0) {
					// The sign of an exponent, as in 1E+10, belongs to the number.
					if ((c == '+' || c == '-') && IsMantissa(s, start, i) && i + 1 < s.Length && char.IsAsciiDigit(s[i + 1])) {
						i++;
						continue;
					}
					break;
				}
				i++;
			}
			return i;
		}

		private static bool IsMantissa(string s, int start, int end)
		{
			if (end - start < 2 || (s[end - 1] != 'E' && s[end - 1] != 'e')) return false;
			bool digit = false;
			for (int i = start; i < end - 1; i++) {
				if (char.IsAsciiDigit(s[i])) digit = true;
				else if (s[i] != '.') return false;
			}
			return digit;
		}

		private static bool IsSpace(char c)
		{
			return c == ' ' || c == '\t' || c == '\r' || c == '\n';
		}

		private static bool IsOperator(Token t, string text)
		{
			return t.type == FormulaTypes.Operator && t.text == text;
		}

		/// <summary>
		/// True when the token at n shows that the name before it is a function (LOG10 is also a
		/// cell), a sheet or a table, and so no reference.
		/// </summary>
		private static bool EndsName(List<Token> raw, int n)
		{
			if (n >= raw.Count) return false;
			return IsOperator(raw[n], "(") || IsOperator(raw[n], "!") || raw[n].type == FormulaTypes.Table;
		}

		private static bool ReadRange(string a, string b, Token t)
		{
			int x1 = 0, y1 = 0, f1 = 0, x2 = 0, y2 = 0, f2 = 0;
			RefKind kind;
			if (XlsxShared.A1toXY(a, ref x1, ref y1, ref f1) && XlsxShared.A1toXY(b, ref x2, ref y2, ref f2)) {
				kind = RefKind.Cells;
			} else if (ReadLine(a, true, ref x1, ref f1) && ReadLine(b, true, ref x2, ref f2)) {
				kind = RefKind.Columns;
			} else if (ReadLine(a, false, ref y1, ref f1) && ReadLine(b, false, ref y2, ref f2)) {
				kind = RefKind.Rows;
			} else {
				return false;
			}
			t.kind = kind;
			t.isRange = true;
			t.sx = x1;
			t.sy = y1;
			t.sflg = f1;
			t.ex = x2;
			t.ey = y2;
			t.eflg = f2;
			return true;
		}

		/// <summary>
		/// Reads one side of a whole-column (A, $A) or whole-row (1, $1) range. The '$' gives flg 1
		/// for a column and 2 for a row, as A1toXY marks them.
		/// </summary>
		private static bool ReadLine(string s, bool column, ref int value, ref int flg)
		{
			int i = 0, n = 0, mark = 0;
			if (s.Length > 0 && s[0] == '$') {
				mark = column ? 1 : 2;
				i = 1;
			}
			if (i == s.Length || s.Length - i > (column ? 3 : 7)) return false;
			for (; i < s.Length; i++) {
				if (column ? !char.IsAsciiLetter(s[i]) : !char.IsAsciiDigit(s[i])) return false;
				n = column ? n * 26 + (char.ToUpperInvariant(s[i]) - 'A' + 1) : n * 10 + (s[i] - '0');
			}
			if (n < 1 || n - 1 > (column ? XlsxShared.MaxColumn : XlsxShared.MaxRow)) return false;
			value = n - 1;
			flg = mark;
			return true;
		}

		private int PrefixSheetId(int n)
		{
			Token st = tokens[n];
			string name = st.text;
			if (st.type == FormulaTypes.SingleQuote) {
				if (name.Length < 2 || name[name.Length - 1] != '\'') return -1;
				name = name.Substring(1, name.Length - 2).Replace("''", "'");
			} else if (n >= 1 && (tokens[n - 1].type == FormulaTypes.Table
				|| (IsOperator(tokens[n - 1], ":") && n >= 2 && tokens[n - 2].kind == RefKind.None))) {
				// [1]Sheet1 is another book and Sheet1:Sheet3 spans sheets; neither is one sheet here.
				return -1;
			}
			// No sheet name may end with a quote.
			if (bookData == null || name.Length == 0 || name[0] == '[' || name[name.Length - 1] == '\'') return -1;
			XlsxSheetData sheet = bookData.SelectSheet(name);
			return sheet != null && sheet.worksheet != null ? sheet.worksheet.ownSheetIndex : -1;
		}

		private static string QuoteSheetName(string name)
		{
			bool plain = !char.IsDigit(name[0]);
			foreach (char c in name) {
				if (!char.IsLetterOrDigit(c) && c != '_' && c != '.') plain = false;
			}
			// A bare name such as A1 or R1C1 would be read as a reference.
			int x = 0, y = 0, f = 0;
			if (plain && !XlsxShared.A1toXY(name, ref x, ref y, ref f) && !r1c1Name.IsMatch(name)) return name;
			return "'" + name.Replace("'", "''") + "'";
		}

		private static string RefText(Token t)
		{
			switch (t.kind) {
				case RefKind.Columns:
					return ColumnText(t.sx, t.sflg) + ":" + ColumnText(t.ex, t.eflg);
				case RefKind.Rows:
					return RowText(t.sy, t.sflg) + ":" + RowText(t.ey, t.eflg);
			}
			string start = ColumnText(t.sx, t.sflg) + RowText(t.sy, t.sflg);
			return t.isRange ? start + ":" + ColumnText(t.ex, t.eflg) + RowText(t.ey, t.eflg) : start;
		}

		private static string ColumnText(int x, int flg)
		{
			string name = new XlsxShared.Cells(x, 0).GetName();
			return ((flg & 1) != 0 ? "$" : "") + name.Substring(0, name.Length - 1);
		}

		private static string RowText(int y, int flg)
		{
			return ((flg & 2) != 0 ? "$" : "") + (y + 1).ToString();
		}

		/// <summary>
		/// Moves one axis of a reference, s..e being its first and last column or row.
		/// False when the reference is lost: wholly deleted, or moved off the sheet.
		/// </summary>
		private static bool Shift(ref int s, ref int e, bool absS, bool absE, int b, int del, int move, bool absoluteChange, int max)
		{
			if (del > 0) {
				int end = b + del;
				bool sIn = s >= b && s < end, eIn = e >= b && e < end;
				if (sIn && eIn) return false;
				if (sIn) s = e < b ? b - 1 : end;
				if (eIn) e = s < b ? b - 1 : end;
			}
			if (s >= b && (!absS || absoluteChange)) s += move;
			if (e >= b && (!absE || absoluteChange)) e += move;
			return s >= 0 && s <= max && e >= 0 && e <= max;
		}
	}
}
