namespace JalvoRia.Xlsx
{
	internal static class Tools
	{
		/// <summary>
		/// The integer at the start of s, as C's wtoi reads it: leading blanks, a sign, then digits.
		/// 0 when there is none.
		/// </summary>
		internal static int wtoi(string s)
		{
			if (s == null) return 0;
			int i = 0;
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
			bool minus = false;
			if (i < s.Length && (s[i] == '-' || s[i] == '+')) {
				minus = s[i] == '-';
				i++;
			}
			long value = 0;
			while (i < s.Length && s[i] >= '0' && s[i] <= '9' && value <= int.MaxValue) {
				value = value * 10 + (s[i] - '0');
				i++;
			}
			if (value > int.MaxValue) value = int.MaxValue;
			return (int)(minus ? -value : value);
		}
	}
}
