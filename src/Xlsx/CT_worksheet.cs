/*
 * Reads one worksheet element from the reader held by an XmlsEntry: it records the element's
 * attributes, then walks the direct children until the closing tag. Recognised children are parsed
 * into typed fields. Any other child is passed to AppendDefaultNodeList with no typed node. The
 * sheetData child is built from the whole entry rather than from the reader alone, and the reader
 * is then moved past any rows left unread, so the walk goes on after its end tag. The reader is
 * expected to stand on the worksheet start tag when the entry constructor runs.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// One worksheet part. The children that the code works with are bound to fields; every other
    /// child is kept as read, so the part is written back in its own order. sheetFormatPr is always
    /// there: an empty one, not added to the written nodes, stands in when the part has none.
    /// </summary>
    internal class CT_worksheet : XlsxBase
    {
        internal XlsxBookData xlsxBookData;
        internal XlsxSheetData xlsxSheetData;
        /// <summary>
        /// Stays -1 unless set elsewhere. FormulaCtrl takes it as the sheet id of references
        /// without a sheet prefix, and ChangeCtrlAddress never moves references whose id is -1.
        /// </summary>
        internal int ownSheetIndex = -1;

        internal CT_dimension dimension;
        internal CT_sheetViews sheetViews;
        internal CT_sheetFormatPr sheetFormatPr = new CT_sheetFormatPr();
        internal CT_cols cols;
        internal CT_sheetData sheetData;
        internal CT_phoneticPr phoneticPr;
        internal CT_printOptions printOptions;
        internal CT_pageMargins pageMargins;
        /// <summary>
        /// Row breaks share the column-break type; the rowBreaks case sets rowBreakMode to tell
        /// them apart.
        /// </summary>
        internal CT_colBreaks rowBreaks;
        internal CT_colBreaks colBreaks;
        internal CT_AlternateContent alternateContent;

        public CT_worksheet()
            : base()
        {
        }

        /// <summary>
        /// The entry is needed beside its reader, because sheetData takes its settings from it.
        /// </summary>
        public CT_worksheet(XmlsEntry entry, XlsxBase parent)
            : this()
        {
            this.SetParent(parent, null);
            this.GetElementData(entry);
        }

        /// <summary>
        /// This is a separate overload taking the entry, not an override of the reader-based
        /// parser.
        /// </summary>
        internal bool GetElementData(XmlsEntry entry)
        {
            XmlReader reader = entry.xlsxXml.reader;
            this.SetOriginalNodeName(reader);
            if (reader.HasAttributes == true)
            {
                for (int i = 0, end = reader.AttributeCount; i < end; ++i)
                {
                    reader.MoveToAttribute(i);
                    this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                }
                // After MoveToAttribute the reader stands on an attribute node, where
                // IsEmptyElement is false. Without this step an empty worksheet element would be
                // read past its own end.
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement == true)
            {
                // An empty worksheet leaves every child field null, and sheetFormatPr keeps its
                // default.
                return true;
            }
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // The loop stops at the first end tag it meets, so each case must leave the
                    // reader on its child's closing node.
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "dimension":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_dimension>(ref this.dimension, reader);
                            break;
                        case "sheetViews":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_sheetViews>(ref this.sheetViews, reader);
                            break;
                        case "sheetFormatPr":
                            // A sheetFormatPr read from the part replaces the default empty one.
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_sheetFormatPr>(ref this.sheetFormatPr, reader);
                            break;
                        case "cols":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_cols>(ref this.cols, reader);
                            break;
                        case "sheetData":
                            this.sheetData = new CT_sheetData(entry, this);
                            // Without refAttrMode the rows are left unread: the reader is moved to
                            // the end tag here, so the loop's Read lands on the next element.
                            if (reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement == false)
                            {
                                int depth = reader.Depth;
                                // Only the end tag at the sheetData's own depth stops the skip.
                                // For example, with sheetData at depth 1, the row end tags at
                                // depth 2 are passed over.
                                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Depth != depth))
                                {
                                }
                            }
                            // The sheetData is recorded at its place among the other children.
                            this.AppendDefaultNodeList(reader, this.sheetData, -1, false);
                            break;
                        case "phoneticPr":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_phoneticPr>(ref this.phoneticPr, reader);
                            break;
                        case "printOptions":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_printOptions>(ref this.printOptions, reader);
                            break;
                        case "pageMargins":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_pageMargins>(ref this.pageMargins, reader);
                            break;
                        case "rowBreaks":
                            // The rowBreaks node is built by hand so that rowBreakMode is set
                            // before GetElementData reads the element.
                            this.rowBreaks = new CT_colBreaks();
                            this.rowBreaks.rowBreakMode = true;
                            this.rowBreaks.SetParent(this, null);
                            this.rowBreaks.GetElementData(reader);
                            this.AppendDefaultNodeList(reader, this.rowBreaks, -1, false);
                            break;
                        case "colBreaks":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_colBreaks>(ref this.colBreaks, reader);
                            break;
                        case "mc:AlternateContent":
                            CT_AlternateContent alternate = null;
                            // A local is used so that parsing a later element does not overwrite
                            // the one already kept.
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_AlternateContent>(ref alternate, reader);
                            // Several may stand in a sheet; the one holding the controls is kept.
                            if (this.alternateContent == null || (alternate.choice != null && alternate.choice.controls != null))
                            {
                                // The first element found is kept as a fallback. Any later one
                                // with controls replaces it, so the last such element wins.
                                this.alternateContent = alternate;
                            }
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            // The result is true in every path.
            return true;
        }
    }
}
