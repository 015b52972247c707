/*
 * Reads one definedName element. name and localSheetId become typed attributes, and localSheetId
 * is also parsed to a sheet position. Other attributes are kept through LearnAttribute, and the
 * element's text becomes nodeValue.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// One defined name. Its formula is the element's text, held in nodeValue so that it is
    /// written back; internalLocalSheetId is -1 for a name of the whole workbook.
    /// </summary>
    internal class CT_definedName : XlsxBase
    {
        internal XlsxBaseAttr name;
        internal XlsxBaseAttr localSheetId;
        /// <summary>
        /// Stays -1 until a localSheetId attribute parses as a number.
        /// </summary>
        internal int internalLocalSheetId = -1;

        public CT_definedName()
            : base()
        {
        }

        /// <summary>
        /// Builds and parses in one step from a reader on the definedName element, attaching the
        /// parent first.
        /// </summary>
        public CT_definedName(XmlReader reader, XlsxBase parent)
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
                        case "name":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.name, reader);
                            break;
                        case "localSheetId":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.localSheetId, reader);
                            // int.TryParse sets 0 on failure, which would scope the name to the
                            // first sheet; resetting to -1 keeps a localSheetId of "x" at workbook
                            // scope.
                            if (int.TryParse(this.localSheetId.value, out this.internalLocalSheetId) == false)
                            {
                                this.internalLocalSheetId = -1;
                            }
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
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
                // Only text is kept, and each piece replaces the one before, so text split by a
                // CDATA section keeps only its final piece; child elements are not stored.
                if (reader.NodeType == XmlNodeType.Text
                    || reader.NodeType == XmlNodeType.CDATA
                    || reader.NodeType == XmlNodeType.SignificantWhitespace)
                {
                    this.nodeValue = reader.Value;
                }
            }
            return true;
        }
    }
}
