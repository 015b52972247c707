/*
 * Reads a fills element into CT_fill children and finds a fill by value. GetElementData parses
 * each fill child as a CT_fill, which computes its own FillKey. SearchFillNo compares a key
 * against each fill's key in order and returns the first matching position, which is the fillId an
 * xf would use.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The fill list; a fill's position is the fillId that xf entries refer to.
    /// </summary>
    internal class CT_fills : XlsxBase
    {
        public CT_fills()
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
                        case "fill":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_fill>(reader);
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            return true;
        }

        internal int SearchFillNo(FillKey key)
        {
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                // The first match wins, so with the same text at positions 2 and 5 the result is
                // 2; -1 means no fill has the same text.
                if (((CT_fill)this.mainNodeList[i]).fillKey.IsSame(key) == true)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// The fill's XML as text: two fills that write the same are the same.
    /// </summary>
    internal class FillKey
    {
        internal string text;

        public FillKey()
        {
        }

        internal bool IsSame(FillKey key)
        {
            // string.Equals compares ordinally, so any difference in the text, even in case, means
            // a different fill; two null texts count as equal.
            return key != null && string.Equals(this.text, key.text);
        }
    }
}
