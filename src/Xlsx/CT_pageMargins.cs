/*
 * Reads a page margins element's attributes into six fields: top, left, right, bottom, header and
 * footer. Any other attribute is recorded with LearnAttribute. Only attributes are read;
 * GetElementData returns with the reader on the element and does not read child content. The
 * reader constructor sets the parent before parsing.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    internal class CT_pageMargins : XlsxBase
    {
        /// <summary>
        /// Each margin field stays null unless its matching attribute appears on the element,
        /// because it is only assigned in that attribute's case below.
        /// </summary>
        internal XlsxBaseAttr bottom;
        internal XlsxBaseAttr footer;
        internal XlsxBaseAttr header;
        internal XlsxBaseAttr left;
        internal XlsxBaseAttr right;
        internal XlsxBaseAttr top;
        public CT_pageMargins()
            : base()
        {
        }

        public CT_pageMargins(System.Xml.XmlReader reader, XlsxBase parent)
            : this()
        {
            // The parent is set before GetElementData runs, so the node already has its parent
            // while its attributes are read.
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
                    // Attributes are visited by index; each MoveToAttribute makes reader.Name and
                    // reader.Value refer to that attribute.
                    reader.MoveToAttribute(i);
                    switch (reader.Name)
                    {
                        case "top":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.top, reader);
                            break;
                        case "left":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.left, reader);
                            break;
                        case "right":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.right, reader);
                            break;
                        case "bottom":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.bottom, reader);
                            break;
                        case "footer":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.footer, reader);
                            break;
                        case "header":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.header, reader);
                            break;
                        default:
                            // Unrecognised attributes are still recorded, so they are not lost.
                            this.LearnAttribute(reader.Name, reader.Value, null,false,-1);
                            break;
                    }
                }
                // Returns the reader to the element after the attribute walk, so the caller
                // continues from the element node.
                reader.MoveToElement();
            }
            return true;
        }
    }
}
