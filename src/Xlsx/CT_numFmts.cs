/*
 * Reads the numFmts list and finds a format by id. Each numFmt child is passed to
 * GET_ELEMNTDATA_MACRO_CHILD_ARRAY as a CT_numFmt. SearchNumFmtNo walks mainNodeList and compares
 * each CT_numFmt's numFmtKey using NumFmtKey.IsSame, which matches on numFmtId alone.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The custom number formats. Formats are found by their numFmtId, not by position.
    /// </summary>
    internal class CT_numFmts : XlsxBase
    {
        public CT_numFmts()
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
                        case "numFmt":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_numFmt>(reader);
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
        /// Returns the list position of the first format with the key's id, not the id itself, or
        /// -1 when none matches or the key is null. For example, with ids 164 and 165 in that
        /// order, id 165 gives 1. Each entry is cast to CT_numFmt.
        /// </summary>
        internal int SearchNumFmtNo(NumFmtKey key)
        {
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                if (((CT_numFmt)this.mainNodeList[i]).numFmtKey.IsSame(key) == true)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// A custom number format is identified by its numFmtId only, so two numFmt elements with the
    /// same id count as the same whatever their other attributes are.
    /// </summary>
    internal class NumFmtKey
    {
        internal int numFmtId;

        public NumFmtKey()
        {
        }

        internal bool IsSame(NumFmtKey key)
        {
            return key != null && this.numFmtId == key.numFmtId;
        }
    }
}
