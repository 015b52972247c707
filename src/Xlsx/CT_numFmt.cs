/*
 * Reads one numFmt element. numFmtId is parsed into internalNumFmtId and into the numFmtKey used
 * to find the format, and every attribute, numFmtId included, is also passed to LearnAttribute as
 * text.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    internal class CT_numFmt : XlsxBase
    {
        /// <summary>
        /// Compared by CT_numFmts.SearchNumFmtNo; it holds the same id as internalNumFmtId.
        /// </summary>
        internal NumFmtKey numFmtKey = new NumFmtKey();
        internal int internalNumFmtId;

        public CT_numFmt()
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
                    switch (reader.Name)
                    {
                        case "numFmtId":
                            // int.TryParse sets the out value to 0 on failure, so "164" gives 164
                            // while "x" gives 0. The key then matches any other format whose id
                            // also came out as 0.
                            int.TryParse(reader.Value, out this.internalNumFmtId);
                            this.numFmtKey.numFmtId = this.internalNumFmtId;
                            // The attribute text also goes to LearnAttribute, just as in the
                            // default case, alongside the parsed number.
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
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
