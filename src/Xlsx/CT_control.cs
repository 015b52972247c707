/*
 * Reads one control element, keeping shapeId as a typed attribute and passing every other
 * attribute and child element to LearnAttribute and AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// One form control; shapeId ties it to its shape in the sheet's drawing.
    /// </summary>
    internal class CT_control : XlsxBase
    {
        /// <summary>
        /// Stays null when the element has no shapeId attribute; its text is kept as written and is
        /// not parsed.
        /// </summary>
        internal XlsxBaseAttr shapeId;

        public CT_control()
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
                        case "shapeId":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.shapeId, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
                }
                reader.MoveToElement();
            }
            // An empty control has no end tag, so reading on would move into the next sibling.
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
                // Only elements are stored; text and whitespace between them are skipped.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    this.AppendDefaultNodeList(reader, null, -1, false);
                }
            }
            return true;
        }
    }
}
