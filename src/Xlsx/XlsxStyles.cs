using System.IO;
using System.Text;
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// The styles part (xl/styles.xml) of a book.
    /// </summary>
    internal class XlsxStyles
    {
        internal CT_styleSheet styleSheet;
        internal XmlsEntry xmlsEntry;

        public XlsxStyles(XmlsEntry entry)
        {
            this.xmlsEntry = entry;
            // A part loaded from a file is not parsed by the package, so its reader is made here.
            if (entry.xlsxXml.reader == null && entry.fileData != null)
            {
                XmlReaderSettings xrs = new XmlReaderSettings();
                xrs.IgnoreComments = true;
                xrs.IgnoreProcessingInstructions = true;
                xrs.IgnoreWhitespace = true;

                entry.xlsxXml.reader = XmlReader.Create(new MemoryStream(entry.fileData), xrs);
                entry.xlsxXml.Attach();
                entry.xlsxXml.namespaceURI = entry.xlsxXml.reader.NamespaceURI;
            }
            if (entry.xlsxXml.reader != null)
            {
                this.styleSheet = new CT_styleSheet(entry.xlsxXml.reader, null);
            }
            else
            {
                this.styleSheet = new CT_styleSheet();
            }
        }

        public void Dispose()
        {
            if (this.styleSheet != null)
            {
                this.styleSheet.Dispose();
                this.styleSheet = null;
            }
        }

        /// <summary>
        /// A part with bytes of its own that nobody changed keeps them, so nothing is written; a
        /// new book's part exists only as written here.
        /// </summary>
        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            if (entry.fileData != null && this.styleSheet.modify == false)
            {
                return true;
            }
            return this.styleSheet.SetDefaultElementData(entry, xml, namespaceURI);
        }

        /// <summary>
        /// The XML of a kept child, or null when there is none.
        /// </summary>
        internal static string ChildText(XlsxBase node, string name)
        {
            int index = node.SearchDefaultNodeList(name);
            if (index < 0)
            {
                return null;
            }
            return NodeText(node.childNodeList[index]);
        }

        /// <summary>
        /// The style keys compare elements by the XML they write.
        /// </summary>
        internal static string NodeText(XlsxBase node)
        {
            if (node.customClass != null)
            {
                node = node.customClass;
            }
            StringBuilder text = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            XlsxXml xml = new XlsxXml();
            using (xml.writer = XmlWriter.Create(text, settings))
            {
                node.SetDefaultElementData(xml, null);
            }
            return text.ToString();
        }
    }
}
