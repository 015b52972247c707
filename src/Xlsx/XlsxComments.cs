/*
 * Holds one comments part parsed into a CT_comments tree from an XmlReader, then either writes it
 * back or shifts its cell addresses by passing the call to that tree; a null tree is handled
 * differently by each path.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class XlsxComments
    {
        internal CT_comments comments;
        internal XmlsEntry xmlsEntry;

        public XlsxComments()
        {
        }

        public XlsxComments(XmlReader reader)
        {
            GetElementData(reader);
        }

        /// <summary>
        /// Only drops the tree, so later calls take their null-tree branches.
        /// </summary>
        public void Dispose()
        {
            comments = null;
        }

        internal bool GetElementData(XmlReader reader)
        {
            comments = new CT_comments(reader, null);
            return true;
        }

        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            // With no tree there is nothing to write, so this counts as success.
            if (comments == null)
            {
                return true;
            }
            if (!comments.SetElementData(xml, namespaceURI))
            {
                return false;
            }
            return true;
        }

        internal bool ChangeAddress(int baseX, int baseY, int deleteXCount,
            int deleteYCount, int moveXCount, int moveYCount)
        {
            // Unlike writing, a missing tree reports failure here.
            if (comments == null)
            {
                return false;
            }
            if (!comments.ChangeAddress(baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount))
            {
                return false;
            }
            return true;
        }
    }
}
