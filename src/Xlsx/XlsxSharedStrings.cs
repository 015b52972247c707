using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// The shared string table of the book (xl/sharedStrings.xml), with its package entry and
    /// the workbook relationship that points at it.
    /// </summary>
    internal class XlsxSharedStrings
    {
        internal CT_sst sst;
        internal XmlsEntry xmlsEntry;
        internal CT_Relationship myOwnRelationship;

        public XlsxSharedStrings(XmlReader reader)
        {
            this.sst = new CT_sst(reader, null);
        }

        /// <summary>
        /// The entry belongs to the package and the relationship to the workbook, so only the
        /// table is disposed here.
        /// </summary>
        public void Dispose()
        {
            if (this.sst != null)
            {
                this.sst.Dispose();
                this.sst = null;
            }
            this.xmlsEntry = null;
            this.myOwnRelationship = null;
        }
    }
}
