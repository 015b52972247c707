/*
 * Reads a sheet entry: its three known attributes go through GET_ELEMNTDATA_MACRO_ATTRIBUTES, any
 * other attribute goes to LearnAttribute, and any child element goes to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// One sheet of the workbook: its name, its sheetId (also parsed into internalSheetId) and
    /// the relationship Id of its part.
    /// </summary>
    internal class CT_sheet : XlsxBase
    {
        internal XlsxBaseAttr name;
        internal XlsxBaseAttr sheetId;
        internal XlsxBaseAttr r_id;
        /// <summary>
        /// Stays 0 when sheetId is absent or is not an integer; CT_sheets compares it when working
        /// out maxSheetId.
        /// </summary>
        internal int internalSheetId = 0;

        public CT_sheet()
            : base()
        {
        }

        public CT_sheet(XmlReader reader, XlsxBase parent)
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
                        case "sheetId":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sheetId, reader);
                            // Parses the value just stored; TryParse gives 0 on failure, so
                            // sheetId="3" sets 3 and sheetId="a" sets 0.
                            int.TryParse(this.sheetId.value, out this.internalSheetId);
                            break;
                        // reader.Name is the qualified name, so this matches only when the
                        // relationships prefix is literally r. Under another prefix the attribute
                        // falls to the default case and r_id stays null, and CT_sheets.SelectId
                        // then skips the sheet.
                        case "r:id":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r_id, reader);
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
            // The first end tag seen ends the element, provided each child is read through its own
            // end tag.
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
