/*
 * Reads the cellStyles list of the styles part, each cellStyle child becoming a CT_cellStyle in
 * mainNodeList, and finds a style by its key. Other children and all attributes are kept as read.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The named cell styles, in document order.
    /// </summary>
    internal class CT_cellStyles : XlsxBase
    {
        public CT_cellStyles()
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
                        case "cellStyle":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_cellStyle>(reader);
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
        /// Returns the position of the first style whose name, xfId and builtinId all equal those
        /// of key, or -1 if none does. With entries (Normal, 0, 0) and (Heading, 5, -1), the key
        /// (Heading, 5, -1) gives 1 and (heading, 5, -1) gives -1, because names compare with case.
        /// </summary>
        internal int SearchCellStyleNo(CellStyleKey key)
        {
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                // The cast relies on reading adding only CT_cellStyle objects to mainNodeList.
                if (((CT_cellStyle)this.mainNodeList[i]).cellStyleKey.IsSame(key) == true)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// builtinId is -1 for a style that is not built in.
    /// </summary>
    internal class CellStyleKey
    {
        internal string name;
        internal int xfId;
        internal int builtinId = -1;

        public CellStyleKey()
        {
        }

        internal bool IsSame(CellStyleKey key)
        {
            // A null key never matches. Names compare ordinally, so two null names count as equal.
            return key != null
                && string.Equals(this.name, key.name)
                && this.xfId == key.xfId
                && this.builtinId == key.builtinId;
        }
    }
}
