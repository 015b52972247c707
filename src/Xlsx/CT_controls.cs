/*
 * Reads a controls element and keeps its attributes. Each mc:AlternateContent child is parsed as a
 * CT_AlternateContent, and any other child is passed to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// The form controls of a sheet. Each control stands in its own mc:AlternateContent, held in
    /// childNodeList as a CT_AlternateContent.
    /// </summary>
    internal class CT_controls : XlsxBase
    {
        public CT_controls()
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
                // Text and whitespace nodes between the children are skipped.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        // reader.Name is the qualified name, so only the mc prefix matches here;
                        // an AlternateContent under another prefix goes to the default branch.
                        case "mc:AlternateContent":
                            // The local is dropped after the call, because the class keeps no
                            // typed field for the wrapped controls.
                            CT_AlternateContent alternate = null;
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_AlternateContent>(ref alternate, reader);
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
