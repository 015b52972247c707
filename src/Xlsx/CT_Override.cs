/*
 * Reads one Override element of the content-types part. PartName and ContentType go to their own
 * fields, and any other attribute or child element is kept as read. CT_Types builds these objects
 * while reading, or directly in CreateOverride, and finds them by partName.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// The content type of one part, named by its path from the package root.
    /// </summary>
    internal class CT_Override : XlsxBase
    {
        /// <summary>
        /// SearchOverrideName compares this value without case and without its leading slash. It
        /// may hold the name with or without the slash, as it was read or as it was passed to
        /// CreateOverride.
        /// </summary>
        internal XlsxBaseAttr partName;
        internal XlsxBaseAttr contentType;

        public CT_Override()
            : base()
        {
        }

        public CT_Override(XmlReader reader, XlsxBase parent)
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
                        case "PartName":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.partName, reader);
                            break;
                        case "ContentType":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.contentType, reader);
                            break;
                        default:
                            this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                            break;
                    }
                }
                // Moves the reader from its last attribute back to the element. On an attribute
                // node IsEmptyElement is false, so a self-closing Override would send the loop
                // below into its siblings.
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
