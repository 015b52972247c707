/*
 * Reads the workbook part's root. conformance is kept as a typed attribute, fileVersion,
 * bookViews, sheets, definedNames and calcPr are parsed into typed fields, and every other
 * attribute and child is learned as it stands. The reading constructor then makes sure fileVersion
 * is not null. Writing goes through SetElementData, which copies the strict flag from xlsxBookData
 * onto the writer before the shared element writer runs.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// The workbook part (xl/workbook.xml). The typed children are read as child nodes, so every
    /// child is written back in document order.
    /// </summary>
    internal class CT_workbook : XlsxBase
    {
        /// <summary>
        /// Null when the root has no conformance attribute.
        /// </summary>
        internal XlsxBaseAttr conformance;
        internal CT_fileVersion fileVersion;
        internal XlsxBase bookViews;
        internal CT_sheets sheets;
        internal CT_definedNames definedNames;
        internal CT_calcPr calcPr;
        /// <summary>
        /// Neither field is assigned by this class; while xlsxBookData is null, SetElementData
        /// leaves the writer's strict flag untouched.
        /// </summary>
        internal CT_Relationships workbookRelationships;
        internal XlsxBookData xlsxBookData;

        public CT_workbook()
            : base()
        {
        }

        public CT_workbook(XmlReader reader, XlsxBase parent)
            : this()
        {
            this.SetParent(parent, null);
            this.GetElementData(reader);
            // XlsxBookData reads fileVersion.lastEdited without a null check; this stand-in is
            // not among the written nodes.
            if (this.fileVersion == null)
            {
                this.fileVersion = new CT_fileVersion();
                this.fileVersion.SetParent(this, "fileVersion");
            }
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
                        case "conformance":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.conformance, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            // Reading stops at the first end tag, which must be the workbook's own once each child
            // handler has consumed its child.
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
                        case "fileVersion":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_fileVersion>(ref this.fileVersion, reader);
                            break;
                        case "bookViews":
                            // A CT_bookViews local is passed by ref because the bookViews field is
                            // typed XlsxBase and a ref argument must match the generic type
                            // exactly.
                            CT_bookViews ct_bookViews = null;
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_bookViews>(ref ct_bookViews, reader);
                            this.bookViews = ct_bookViews;
                            break;
                        // A workbook without a sheets element leaves this field null.
                        case "sheets":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_sheets>(ref this.sheets, reader);
                            break;
                        case "definedNames":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_definedNames>(ref this.definedNames, reader);
                            break;
                        case "calcPr":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_calcPr>(ref this.calcPr, reader);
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
        /// Always writes. The part's own entry is not marked strict by XlsxBookData, so the flag
        /// is taken from the book here; without it the sheets' r:id attributes would get the
        /// transitional namespace in a Strict book.
        /// </summary>
        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            // When xlsxBookData is set, its isStrict value replaces whatever the writer held, for
            // example true in a Strict book even if the writer started false.
            if (this.xlsxBookData != null)
            {
                xml.isStrict = this.xlsxBookData.isStrict;
            }
            // The shared writer's result is returned unchanged.
            return this.SetDefaultElementData(entry, xml, namespaceURI);
        }
    }
}
