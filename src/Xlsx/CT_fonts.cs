/*
 * Reads the fonts list and finds fonts by content. Each font child is passed to
 * GET_ELEMNTDATA_MACRO_CHILD_ARRAY as a CT_font, and any other child goes to
 * AppendDefaultNodeList. SearchFontNo compares a FontKey with the fontKey of each CT_font in
 * mainNodeList. FontKey pairs a name with a FontAttr, and FontAttr compares every property field
 * by field.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The font list; a font's position is the fontId that xf entries refer to.
    /// </summary>
    internal class CT_fonts : XlsxBase
    {
        public CT_fonts()
            : base()
        {
        }

        internal override bool GetElementData(System.Xml.XmlReader reader)
        {
            this.SetOriginalNodeName(reader);
            if (reader.HasAttributes == true)
            {
                for (int i = 0, end = reader.AttributeCount; i < end; ++i)
                {
                    reader.MoveToAttribute(i);
                    this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "font":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_font>(reader);
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A linear scan that returns the position of the first font whose key matches, or -1 when
        /// none does; when two fonts are identical, the lower index wins. Every entry of
        /// mainNodeList is cast to CT_font, so any other node type there throws
        /// InvalidCastException.
        /// </summary>
        internal int SearchFontNo(FontKey key)
        {
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                if (((CT_font)this.mainNodeList[i]).fontKey.IsSame(key) == true)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// A font's name together with its other properties, compared as one value to tell whether a
    /// matching font already exists.
    /// </summary>
    internal class FontKey
    {
        internal string name;
        internal FontAttr attr = new FontAttr();

        public FontKey()
        {
        }

        /// <summary>
        /// Names are compared ordinally and case-sensitively, and two null names count as equal. A
        /// null attr matches only another null attr: both null gives true, one null gives false.
        /// </summary>
        internal bool IsSame(FontKey key)
        {
            if (key == null || string.Equals(this.name, key.name) == false)
            {
                return false;
            }
            if (this.attr == null || key.attr == null)
            {
                return this.attr == key.attr;
            }
            return this.attr.IsSame(key.attr);
        }
    }

    /// <summary>
    /// The font's properties other than its name. The colour is the text of its color element,
    /// and family, charset and scheme stay as read.
    /// </summary>
    internal class FontAttr
    {
        internal double sz;
        internal bool b;
        internal bool i;
        internal bool strike;
        internal bool outline;
        internal bool shadow;
        internal bool condense;
        internal bool extend;
        internal string u;
        internal string vertAlign;
        internal string color;
        internal string family;
        internal string charset;
        internal string scheme;

        public FontAttr()
        {
        }

        /// <summary>
        /// Every field must match. sz uses double equality, so 11 and 11.0 match; the flags must
        /// match exactly; the strings are compared ordinally, with null equal only to null. A null
        /// argument gives false.
        /// </summary>
        internal bool IsSame(FontAttr attr)
        {
            return attr != null
                && this.sz == attr.sz
                && this.b == attr.b
                && this.i == attr.i
                && this.strike == attr.strike
                && this.outline == attr.outline
                && this.shadow == attr.shadow
                && this.condense == attr.condense
                && this.extend == attr.extend
                && string.Equals(this.u, attr.u)
                && string.Equals(this.vertAlign, attr.vertAlign)
                && string.Equals(this.color, attr.color)
                && string.Equals(this.family, attr.family)
                && string.Equals(this.charset, attr.charset)
                && string.Equals(this.scheme, attr.scheme);
        }
    }
}
