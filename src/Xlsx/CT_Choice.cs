/*
 * Binds an mc:Choice element. Attributes go to LearnAttribute, a controls or control child element
 * is read into its field, and all other children go to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// An mc:Choice. In a worksheet it holds the form controls, and inside each of them the control
    /// itself.
    /// </summary>
    internal class CT_Choice : XlsxBase
    {
        internal CT_controls controls;
        internal CT_control control;

        public CT_Choice()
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
                // Returns the reader to the element so the empty check and the child loop start
                // from it.
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement == true)
            {
                // Nothing follows a self-closing element, and reading further would run into the
                // parent.
                return true;
            }
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // The first end tag the loop reads is taken as this element's own.
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // reader.Name is the qualified name, so only unprefixed controls and control
                    // elements match, and a prefixed one falls to the default case.
                    switch (reader.Name)
                    {
                        case "controls":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_controls>(ref this.controls, reader);
                            break;
                        case "control":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_control>(ref this.control, reader);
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
