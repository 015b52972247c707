using System.Globalization;
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// A colour element made from a ColorDefine (XlsxBase.CreateColor).
    /// </summary>
    internal class CT_color : XlsxBase
    {
        internal ColorDefine colorDefine;

        public CT_color()
            : base()
        {
        }

        /// <summary>
        /// Rewrites the attributes from colorDefine; the five attributes are all a colour has, so
        /// the old ones are dropped first.
        /// </summary>
        internal void KeyToTag()
        {
            this.attributeList.Clear();
            if (this.colorDefine == null)
            {
                return;
            }
            if (this.colorDefine.auto == true)
            {
                this.LearnAttribute("auto", "1", null, false, -1);
            }
            if (this.colorDefine.indexed != null)
            {
                this.LearnAttribute("indexed", this.colorDefine.indexed.Value.ToString(CultureInfo.InvariantCulture), null, false, -1);
            }
            if (this.colorDefine.rgb != null)
            {
                this.LearnAttribute("rgb", this.colorDefine.rgb, null, false, -1);
            }
            if (this.colorDefine.theme != null)
            {
                this.LearnAttribute("theme", this.colorDefine.theme.Value.ToString(CultureInfo.InvariantCulture), null, false, -1);
            }
            if (this.colorDefine.tint != null)
            {
                this.LearnAttribute("tint", this.colorDefine.tint.Value.ToString("R", CultureInfo.InvariantCulture), null, false, -1);
            }
        }
    }

    /// <summary>
    /// The attributes of a colour; a field left unset (false or null) is not written. rgb is
    /// ARGB hex text such as "FF1F497D".
    /// </summary>
    internal class ColorDefine
    {
        internal bool auto;
        internal int? indexed;
        internal string rgb;
        internal int? theme;
        internal double? tint;

        public ColorDefine()
        {
        }
    }
}
