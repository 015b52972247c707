using System;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// One sheet of the book: its sheets entry, its part and its parsed worksheet. name is the key
    /// XlsxBookData's searchTable is ordered by.
    /// </summary>
    internal class XlsxSheetData : XlsxDisposable
    {
        internal XlsxBookData xlsxBookData;
        internal CT_worksheet worksheet;
        internal CT_sheet sheet;
        internal XmlsEntry xmlsEntry;
        internal CT_Relationship myOwnRelationship;
        internal string name;

        public XlsxSheetData()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (this.worksheet != null) { this.worksheet.Dispose(); this.worksheet = null; }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Builds the worksheet from the entry's reader, which stands on the root element.
        /// </summary>
        internal bool GetElementData(XmlsEntry entry)
        {
            if (entry == null || entry.xlsxXml.reader == null) return false;
            this.worksheet = new CT_worksheet(entry, null);
            return true;
        }

        /// <summary>
        /// Writes the whole sheet, but only when it was modified: a sheet nobody changed keeps the
        /// bytes it was read with.
        /// </summary>
        internal bool SetElementData(XmlsEntry entry)
        {
            if (!this.worksheet.modify) return true;
            return this.worksheet.SetDefaultElementData(entry, entry.xlsxXml, entry.xlsxXml.namespaceURI);
        }

        internal bool SetHeaderElementData(XmlsEntry entry)
        {
            return this.worksheet.SetDefaultHeaderElementData(entry, entry.xlsxXml, entry.xlsxXml.namespaceURI);
        }

        internal bool SetFooterElementData(XmlsEntry entry)
        {
            return this.worksheet.SetDefaultFooterElementData(entry, entry.xlsxXml, entry.xlsxXml.namespaceURI);
        }

        internal int GetColXfNo(int sx)
        {
            if (this.worksheet == null || this.worksheet.cols == null) return -1;
            return this.worksheet.cols.GetColXfNo(sx);
        }
    }
}
