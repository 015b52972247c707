/*
 * Reads a selection element's attributes into fields. Only activeCell and sqref are captured;
 * every other attribute, including pane, activeCellId and simple, is recorded with LearnAttribute.
 * Child content is not read.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    internal class CT_selection : XlsxBase
    {
        internal XlsxBaseAttr activeCell;
        internal XlsxBaseAttr activeCellId;
        internal XlsxBaseAttr pane;
        internal XlsxBaseAttr simple;
        internal XlsxBaseAttr sqref;
        public CT_selection()
            : base()
        {
        }

        public CT_selection(System.Xml.XmlReader reader, XlsxBase parent)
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
                    switch (reader.Name)
                    {
                        case "activeCell":
                            // activeCell is stored as its raw attribute text.
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.activeCell, reader);
                            break;
                        case "sqref":
                            // sqref is stored as its raw attribute text, as read.
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sqref, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null,false,-1);
                            break;
                    }
                }
                // Moves the reader back from the last attribute to the element.
                reader.MoveToElement();
            }
            return true;
        }
    }
}
