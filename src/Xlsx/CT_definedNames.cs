using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// The defined names of the workbook, each kept as an array child in document order.
    /// </summary>
    internal class CT_definedNames : XlsxBase
    {
        public CT_definedNames()
            : base()
        {
        }

        public CT_definedNames(XmlReader reader, XlsxBase parent)
            : this()
        {
            this.SetParent(parent, null);
            this.GetElementData(reader);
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
                        case "definedName":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_definedName>(reader);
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
        /// The position of the name with the key's scope, or -1. Names are matched without case,
        /// as the application treats them.
        /// </summary>
        internal int SearchDefinedNameNo(DefinedNameKey key)
        {
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                CT_definedName ct_definedName = (CT_definedName)this.mainNodeList[i];
                if (ct_definedName.name != null
                    && string.Compare(ct_definedName.name.value, key.name, System.StringComparison.OrdinalIgnoreCase) == 0
                    && ct_definedName.internalLocalSheetId == key.localSheetId)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// A defined name and its scope: the sheet position of localSheetId, or -1 for the workbook.
    /// </summary>
    internal class DefinedNameKey
    {
        internal string name;
        internal int localSheetId = -1;
    }
}
