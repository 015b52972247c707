/*
 * Reads one border element of the styles part, keeping its attributes and children as read, then
 * records the whole as text in borderKey. CT_borders compares these keys to find a border equal to
 * the one being looked up.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    internal class CT_border : XlsxBase
    {
        internal BorderKey borderKey = new BorderKey();

        public CT_border()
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
                // A self-closing border still needs its key, or it could never be matched. Its
                // text then comes from the attributes alone.
                this.borderKey.text = XlsxStyles.NodeText(this);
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
            // Taken after the loop so that the key includes every child read above.
            this.borderKey.text = XlsxStyles.NodeText(this);
            return true;
        }
    }
}
