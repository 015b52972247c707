/*
 * Reads a sheetView element into a node. Three attributes get fields: showZeros, tabSelected and
 * workbookViewId. Every other attribute is recorded with LearnAttribute, so the remaining
 * attribute fields are not assigned by this parser. Among the children, a selection element
 * becomes a CT_selection held in selection, and any other child is kept as a default node. The
 * reader constructor sets the parent before parsing. Dispose drops the selection reference before
 * the base class disposes the node.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    internal class CT_sheetView : XlsxBase
    {
        internal XlsxBaseAttr colorId;
        internal XlsxBaseAttr defaultGridColor;
        internal XlsxBaseAttr rightToLeft;
        internal XlsxBaseAttr showFormulas;
        internal XlsxBaseAttr showGridLines;
        internal XlsxBaseAttr showOutlineSymbols;
        internal XlsxBaseAttr showRowColHeaders;
        internal XlsxBaseAttr showRuler;
        internal XlsxBaseAttr showWhiteSpace;
        internal XlsxBaseAttr showZeros;
        internal XlsxBaseAttr tabSelected;
        internal XlsxBaseAttr topLeftCell;
        internal XlsxBaseAttr view;
        internal XlsxBaseAttr windowProtection;
        internal XlsxBaseAttr workbookViewId;
        internal XlsxBaseAttr zoomScale;
        internal XlsxBaseAttr zoomScaleNormal;
        internal XlsxBaseAttr zoomScalePageLayoutView;
        internal XlsxBaseAttr zoomScaleSheetLayoutView;

        internal CT_selection selection;

        public CT_sheetView()
            : base()
        {
        }

        public CT_sheetView(System.Xml.XmlReader reader, XlsxBase parent)
            : this()
        {
            this.SetParent(parent, null);
            this.GetElementData(reader);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.disposed == false)
            {
                if (disposing == true)
                {
                    // Only the reference is cleared here; disposing the selection node itself is
                    // left to the base class.
                    this.selection = null;
                }
            }
            base.Dispose(disposing);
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
                        case "showZeros":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showZeros, reader);
                            break;
                        case "tabSelected":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.tabSelected, reader);
                            break;
                        case "workbookViewId":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.workbookViewId, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null,false,-1);
                            break;
                    }
                }
                // Returns the reader to the element so the empty-element test and the child loop
                // start from it.
                reader.MoveToElement();
            }
            // A self-closing sheetView has no children and no end tag to read.
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            // Reading stops at the first EndElement encountered.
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
                        case "selection":
                            // The selection child is parsed into the selection field.
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_selection>(ref this.selection, reader);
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
