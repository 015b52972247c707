/*
 * Reads the borders list of the styles part, each border child becoming a CT_border in
 * mainNodeList, and offers a lookup by BorderKey. Two borders count as equal when their recorded
 * text is the same string.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The border list; a border's position is the borderId that xf entries refer to.
    /// </summary>
    internal class CT_borders : XlsxBase
    {
        public CT_borders()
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
                        case "border":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_border>(reader);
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
        /// Scans in order and returns the first matching position, or -1 when nothing matches or
        /// key is null. With three borders whose second equals key, the result is 1.
        /// </summary>
        internal int SearchBorderNo(BorderKey key)
        {
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                // The cast relies on every mainNodeList entry being a CT_border, which is the type
                // reading adds.
                if (((CT_border)this.mainNodeList[i]).borderKey.IsSame(key) == true)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// The border's XML as text: two borders that write the same are the same.
    /// </summary>
    internal class BorderKey
    {
        /// <summary>
        /// Set by CT_border once its element has been read; null until then.
        /// </summary>
        internal string text;

        public BorderKey()
        {
        }

        internal bool IsSame(BorderKey key)
        {
            // The comparison is ordinal and case-sensitive. Two keys whose text was never set are
            // both null and count as the same.
            return key != null && string.Equals(this.text, key.text);
        }
    }
}
