using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// One shared string: plain text in t, or rich text as r runs (t stays null). A string added
    /// at run time has no children and is written from vMode, vValue and vParam instead.
    /// </summary>
    internal class CT_si : XlsxBase
    {
        internal XlsxBase t;
        internal int vMode = 0;
        internal string vValue = null;
        internal int vParam = 0;

        public CT_si()
            : base()
        {
        }

        public CT_si(XmlReader reader, XlsxBase parent)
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
            CT_r ct_r = null;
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
                        case "t":
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            this.t = this.childNodeList[this.childNodeList.Count - 1];
                            // An empty <t/> is the empty string, not a missing one.
                            if (this.t.nodeValue == null)
                            {
                                this.t.nodeValue = "";
                            }
                            break;
                        case "r":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_r>(ref ct_r, reader);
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
}
