using System;
using System.Collections.Generic;
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// The shared string table. The si items read from the part are array children; sst indexes
    /// the strings added at run time, which follow them in numbering.
    /// </summary>
    internal class CT_sst : XlsxBase
    {
        internal XlsxSstIndex sst = new XlsxSstIndex();

        public CT_sst()
            : base()
        {
        }

        public CT_sst(XmlReader reader, XlsxBase parent)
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
                        case "si":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_si>(reader);
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Strings added at run time: mainNodeList in the order of their numbers, and
    /// sortedDictionary from each string to its number.
    /// </summary>
    internal class XlsxSstIndex
    {
        internal bool isValid = false;
        internal List<XlsxStr> mainNodeList = new List<XlsxStr>();
        internal SortedDictionary<XlsxStr, int> sortedDictionary = new SortedDictionary<XlsxStr, int>();
    }

    /// <summary>
    /// A string key of the index. It is ordered by ordinal comparison, so strings that differ
    /// only in case or in culture rules stay separate entries.
    /// </summary>
    internal class XlsxStr : IComparable<XlsxStr>
    {
        internal string s;

        public int CompareTo(XlsxStr other)
        {
            if (other == null)
            {
                return 1;
            }
            return string.CompareOrdinal(this.s, other.s);
        }
    }
}
