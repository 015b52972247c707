/*
 * Binds an mc:AlternateContent element as the reader meets it. Its own attributes go to
 * LearnAttribute, an mc:Choice child is read into choice, and every other child element goes to
 * AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// An mc:AlternateContent block; its mc:Choice is bound, the fallback kept as read.
    /// </summary>
    internal class CT_AlternateContent : XlsxBase
    {
        internal CT_Choice choice;

        public CT_AlternateContent()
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
                // Moves the reader back from the last attribute to the element, so that
                // IsEmptyElement and Read work from the element.
                reader.MoveToElement();
            }
            // A self-closing element has no end tag, and reading on would consume the parent's
            // content.
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // The loop stops at the first end tag it reads, so the end tags of children
                    // must be read inside the calls that handle them.
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "mc:Choice":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_Choice>(ref this.choice, reader);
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
