/*
 * Reads one font element and builds a FontKey that describes it. GetElementData keeps the
 * attributes, parses the name and sz children into typed nodes and keeps the rest as read.
 * SetFontKey then copies the name, the size and each other property into fontKey, reading them
 * through GetChildVal and IsOn. DeleteScheme removes the scheme child and its copy in fontKey
 * together, so the key keeps matching the element.
 */
using System.Globalization;
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// One font. name and sz are typed so their val can be changed in place; the other properties
    /// are kept as read and copied into fontKey.
    /// </summary>
    internal class CT_font : XlsxBase
    {
        /// <summary>
        /// Within this class only GetElementData fills it, at the end of parsing.
        /// </summary>
        internal FontKey fontKey = new FontKey();
        internal CT_fontName name;
        internal CT_fontSize sz;

        public CT_font()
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
                        case "name":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_fontName>(ref this.name, reader);
                            break;
                        case "sz":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_fontSize>(ref this.sz, reader);
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            // Runs after the loop so that every child, typed or not, is in place when the key is
            // built; an empty font returns earlier and keeps fontKey as constructed.
            this.SetFontKey();
            return true;
        }

        /// <summary>
        /// A scheme child makes the theme's font replace the name, so it goes when the name is set.
        /// </summary>
        internal void DeleteScheme()
        {
            int index = this.SearchDefaultNodeList("scheme");
            if (index >= 0)
            {
                // SearchDefaultNodeList gives an index into childNodeList, the same list
                // GetChildVal reads.
                this.childNodeList.RemoveAt(index);
                // Cleared together with the child so that fontKey and the element keep agreeing.
                this.fontKey.attr.scheme = null;
                this.SetModify();
            }
        }

        private void SetFontKey()
        {
            FontAttr attr = this.fontKey.attr;
            if (this.name != null && this.name.val != null)
            {
                this.fontKey.name = this.name.val.value;
            }
            if (this.sz != null && this.sz.val != null)
            {
                // Invariant culture reads "10.5" as 10.5 under any locale; text that is not a
                // number leaves sz at 0.
                double.TryParse(this.sz.val.value, NumberStyles.Float, CultureInfo.InvariantCulture, out attr.sz);
            }
            // A boolean property written without val is on, and u without val is a single line.
            attr.b = this.IsOn(this.GetChildVal("b", "1"));
            attr.i = this.IsOn(this.GetChildVal("i", "1"));
            attr.strike = this.IsOn(this.GetChildVal("strike", "1"));
            attr.outline = this.IsOn(this.GetChildVal("outline", "1"));
            attr.shadow = this.IsOn(this.GetChildVal("shadow", "1"));
            attr.condense = this.IsOn(this.GetChildVal("condense", "1"));
            attr.extend = this.IsOn(this.GetChildVal("extend", "1"));
            // No u child gives null, u without val gives "single", and u with val "double" gives
            // "double".
            attr.u = this.GetChildVal("u", "single");
            // These have no default, so a child without val reads as null, the same as no child at
            // all.
            attr.vertAlign = this.GetChildVal("vertAlign", null);
            attr.family = this.GetChildVal("family", null);
            attr.charset = this.GetChildVal("charset", null);
            attr.scheme = this.GetChildVal("scheme", null);
            attr.color = XlsxStyles.ChildText(this, "color");
        }

        /// <summary>
        /// Returns null when the child is absent, its val when present, and defaultValue when the
        /// child has no val; only the child that SearchDefaultNodeList finds is examined.
        /// </summary>
        private string GetChildVal(string childName, string defaultValue)
        {
            int index = this.SearchDefaultNodeList(childName);
            if (index < 0)
            {
                return null;
            }
            foreach (XlsxBaseAttr attr in this.childNodeList[index].attributeList)
            {
                if (attr.name == "val")
                {
                    return attr.value;
                }
            }
            return defaultValue;
        }

        private bool IsOn(string value)
        {
            // For example, "1" and "true" are on, while "0", "false" and null are off.
            return value != null && value != "0" && value != "false";
        }
    }
}
