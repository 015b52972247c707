using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// The extended properties of the package (docProps/app.xml). Every child is kept as read;
    /// appVersion is the AppVersion child, whose text tells which application wrote the book.
    /// </summary>
    internal class CT_app : XlsxBase
    {
        internal XlsxBase appVersion;

        public CT_app()
            : base()
        {
        }

        public CT_app(XmlReader reader, XlsxBase parent)
            : this()
        {
            this.SetParent(parent, null);
            this.GetElementData(reader);
            // XlsxBookData reads the version text without a null check; this stand-in is not
            // among the written nodes.
            if (this.appVersion == null)
            {
                this.appVersion = new XlsxBase();
                this.appVersion.SetParent(this, "AppVersion");
            }
            if (this.appVersion.nodeValue == null)
            {
                this.appVersion.nodeValue = "";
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
                    this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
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
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "AppVersion":
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            this.appVersion = this.childNodeList[this.childNodeList.Count - 1];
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
