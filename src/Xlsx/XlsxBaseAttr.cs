namespace JalvoRia.Xlsx
{
	/// <summary>
	/// One attribute of an element. A bound field and the attribute list share the same object,
	/// so a value set through the field is what gets written.
	/// </summary>
	internal class XlsxBaseAttr
	{
		internal string name;
		internal string value;

		public XlsxBaseAttr()
		{
		}

		internal static bool IsValid(XlsxBaseAttr attr)
		{
			return attr != null && attr.value != null;
		}
	}
}
