/*
 * Reads the list of custom table styles into array children and finds a style's position in that
 * list by its name.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The custom table styles; a table refers to one by its name.
    /// </summary>
    internal class CT_tableStyles : XlsxBase
    {
        public CT_tableStyles()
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
                        // Each tableStyle becomes an array entry, so its place in mainNodeList is
                        // its number.
                        case "tableStyle":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_tableStyle>(reader);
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
        /// Walks mainNodeList from the start and returns the first index whose name matches by
        /// ordinal, case-sensitive comparison, or -1 when none does. With styles named Light and
        /// Dark, "Dark" gives 1 and "dark" gives -1. Every entry is cast to CT_tableStyle, so the
        /// list must hold nothing else.
        /// </summary>
        internal int SearchTableStyleNo(string name)
        {
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                CT_tableStyle tableStyle = (CT_tableStyle)this.mainNodeList[i];
                if (tableStyle.name != null && string.Equals(tableStyle.name.value, name) == true)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
