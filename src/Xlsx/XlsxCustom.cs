namespace JalvoRia.Xlsx
{
    /// <summary>
    /// A custom part of the book, held by its package entry.
    /// </summary>
    internal class XlsxCustom
    {
        internal XmlsEntry xmlsEntry;

        public XlsxCustom()
        {
        }

        /// <summary>
        /// The entry belongs to the package, which disposes it.
        /// </summary>
        public void Dispose()
        {
            this.xmlsEntry = null;
        }
    }
}
