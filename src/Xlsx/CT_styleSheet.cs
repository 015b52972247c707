/*
 * Reads the root of the styles part from an XmlReader. Its attributes are learned as they stand,
 * each known child element is parsed into its typed field, and any other child is kept as a
 * default node so it is written back. The typed fields give direct access to the number formats,
 * fonts, fills, borders, xf lists, cell styles, dxfs, table styles and colors. CreateNumFmts
 * builds and attaches a numFmts list after reading.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The root of the styles part. Every child, typed or not, has its holder in childNodeList, so
    /// the part is written back in document order.
    /// </summary>
    internal class CT_styleSheet : XlsxBase
    {
        internal CT_numFmts numFmts;
        internal CT_fonts fonts;
        internal CT_fills fills;
        internal CT_borders borders;
        internal CT_cellXfs cellStyleXfs;
        internal CT_cellXfs cellXfs;
        internal CT_cellStyles cellStyles;
        internal XlsxBase dxfs;
        internal CT_tableStyles tableStyles;
        internal CT_colors colors;

        public CT_styleSheet()
            : base()
        {
        }

        public CT_styleSheet(XmlReader reader, XlsxBase parent)
            : this()
        {
            this.SetParent(parent, null);
            this.GetElementData(reader);
        }

        internal override bool GetElementData(System.Xml.XmlReader reader)
        {
            // A typed local is needed because a ref argument must match the generic type exactly,
            // while the dxfs field is declared as XlsxBase.
            CT_dxfs dxfsNode = null;
            this.SetOriginalNodeName(reader);
            if (reader.HasAttributes == true)
            {
                for (int i = 0, end = reader.AttributeCount; i < end; ++i)
                {
                    reader.MoveToAttribute(i);
                    this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                }
                // Returns the reader from the last attribute to the element itself; on an
                // attribute node IsEmptyElement reads false.
                reader.MoveToElement();
            }
            // A self-closing styleSheet has no children, and reading on would step into whatever
            // follows it.
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            while (reader.Read())
            {
                // The first end tag met is taken as the styleSheet's own, so every child handler
                // must leave the reader on its child's end tag.
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "numFmts":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_numFmts>(ref this.numFmts, reader);
                            break;
                        case "fonts":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_fonts>(ref this.fonts, reader);
                            break;
                        case "fills":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_fills>(ref this.fills, reader);
                            break;
                        case "borders":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_borders>(ref this.borders, reader);
                            break;
                        // Both xf lists share the CT_cellXfs type; the element name alone decides
                        // which field gets the node.
                        case "cellStyleXfs":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_cellXfs>(ref this.cellStyleXfs, reader);
                            break;
                        case "cellXfs":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_cellXfs>(ref this.cellXfs, reader);
                            break;
                        case "cellStyles":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_cellStyles>(ref this.cellStyles, reader);
                            break;
                        case "dxfs":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_dxfs>(ref dxfsNode, reader);
                            this.dxfs = dxfsNode;
                            break;
                        case "tableStyles":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_tableStyles>(ref this.tableStyles, reader);
                            break;
                        case "colors":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_colors>(ref this.colors, reader);
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// numFmts comes first in the schema's order. Until a format is added the empty list is
        /// left out of the written part.
        /// </summary>
        internal CT_numFmts CreateNumFmts()
        {
            CT_numFmts numFmts = new CT_numFmts();
            numFmts.SetParent(this, "numFmts");
            numFmts.baseExtendFlags = XlsxBase.BASEFLAG_NoExportByCountZero;
            this.AppendDefaultNodeList(null, numFmts, 0, false);
            numFmts.SetModify();
            // The field is set after the node has joined the child list, so one object is both
            // reached through the field and written from the list.
            this.numFmts = numFmts;
            return numFmts;
        }
    }
}
