/*
 * Turns a dimension element read from an XmlReader into a node that keeps its "ref" attribute and
 * can convert it into numeric start and end bounds. The reader constructor attaches the node to
 * its parent before GetElementData reads it. GetElementData stores "ref", records every other
 * attribute with LearnAttribute and keeps any child elements as default nodes. SetRef reads
 * reference.value, so it can only run after a ref attribute has been captured.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    internal class CT_dimension : XlsxBase
    {
        internal XlsxBaseAttr reference;
        /// <summary>
        /// rsx, rsy, rex and rey are filled by SetRef; -1 is their starting value and also the
        /// value SetRef resets them to before parsing.
        /// </summary>
        internal int rsx = -1;
        internal int rsy = -1;
        internal int rex = -1;
        internal int rey = -1;

        public CT_dimension()
            : base()
        {
        }

        public CT_dimension(XmlReader reader, XlsxBase parent)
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
                        case "ref":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.reference, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
                }
                // Returns the reader from the last attribute to the element itself, so the
                // IsEmptyElement test and the Read loop below see the element and not an attribute
                // node.
                reader.MoveToElement();
            }
            // A self-closing element has no content and no end tag, so reading further would
            // consume the nodes that follow it.
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            // The loop ends at the first EndElement it reads; each child element in between is
            // kept through AppendDefaultNodeList.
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

        internal void SetRef()
        {
            int xc,yc;
            // All four bounds are cleared first, so a failed parse does not leave bounds from an
            // earlier ref in place.
            this.rsx = this.rsy = this.rex = this.rey = -1;
            xc = yc = 0;
            // xc and yc are only needed as ref arguments to A1toXYW; their results are discarded.
            if (XlsxShared.A1toXYW(this.reference.value, ref this.rsx, ref this.rsy, ref this.rex, ref this.rey, ref xc, ref yc) == false)
            {
                // Failure is signalled through rsx alone; the other three bounds keep whatever
                // A1toXYW wrote.
                this.rsx = -1;
            }
        }

    }
}
