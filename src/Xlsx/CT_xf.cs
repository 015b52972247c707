/*
 * Reads one xf entry and builds its XFKey as it goes. The five index attributes are parsed into
 * the key, the alignment and protection children are added as text once all children are read, and
 * every attribute and child is still kept as learned so the entry is written back unchanged.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// One xf entry. Its key is built as it is read, for SearchXfNo.
    /// </summary>
    internal class CT_xf : XlsxBase
    {
        /// <summary>
        /// Attributes that are absent leave their key members as XFKey sets them.
        /// </summary>
        internal XFKey xfKey = new XFKey();

        public CT_xf()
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
                        // int.TryParse writes 0 when the value is not a whole number, so
                        // numFmtId="x" puts 0 in the key; the original text is still learned on
                        // the next line.
                        case "numFmtId":
                            int.TryParse(reader.Value, out this.xfKey.numFmtId);
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                        case "fontId":
                            int.TryParse(reader.Value, out this.xfKey.fontId);
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                        case "fillId":
                            int.TryParse(reader.Value, out this.xfKey.fillId);
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                        case "borderId":
                            int.TryParse(reader.Value, out this.xfKey.borderId);
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                        case "xfId":
                            int.TryParse(reader.Value, out this.xfKey.xfId);
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                        // Any other attribute goes only into the learned list and takes no part in
                        // the key.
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
            // These run after the loop because the alignment and protection children exist among
            // the node's children only once the loop has read them; before it they would not be
            // found.
            this.xfKey.alignment = XlsxStyles.ChildText(this, "alignment");
            this.xfKey.protection = XlsxStyles.ChildText(this, "protection");
            return true;
        }
    }
}
