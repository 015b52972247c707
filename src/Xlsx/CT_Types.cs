/*
 * Reads and edits the content-types part of the package. Reading sorts Default elements into
 * childNodeList as CT_Default and Override elements into mainNodeList as CT_Override, and drops
 * anything else so that childNodeList holds Defaults alone. CreateDefault and CreateOverride add
 * or update entries and mark the object modified. SearchOverrideName is the lookup CreateOverride
 * relies on to keep one Override per part.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// The content types of the package. Default entries are kept in childNodeList and Override
    /// entries in mainNodeList, since XlsxBookData reads every childNodeList entry as a Default.
    /// </summary>
    internal class CT_Types : XlsxBase
    {
        public CT_Types()
            : base()
        {
        }

        public CT_Types(XmlReader reader, XlsxBase parent)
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
                    this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
                }
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            // Handed by ref to the reader of each Default element. Later lookups find the entries
            // through childNodeList, not through this local.
            CT_Default ct_Default = null;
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
                        case "Default":
                            this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_Default>(ref ct_Default, reader);
                            break;
                        case "Override":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_Override>(reader);
                            break;
                        default:
                            // The schema allows nothing else, and a kept node would break the
                            // Default cast in XlsxBookData, so it is read over and dropped.
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            this.childNodeList.RemoveAt(this.childNodeList.Count - 1);
                            break;
                    }
                }
            }
            return true;
        }

        internal void CreateDefault(string extension, string contentType, bool checkExists)
        {
            // With checkExists set, an extension already present, compared without case, ends the
            // call with nothing changed. Asking for "PNG" when "png" exists keeps the old content
            // type even if the new one differs. Without checkExists, a second Default for the same
            // extension can be added.
            if (checkExists == true)
            {
                for (int i = 0, end = this.childNodeList.Count; i < end; ++i)
                {
                    // The cast holds because childNodeList only carries CT_Default nodes, and the
                    // drop in GetElementData keeps it that way.
                    CT_Default exists = (CT_Default)this.childNodeList[i].customClass;
                    if (XlsxBaseAttr.IsValid(exists.extension)
                        && string.Compare(exists.extension.value, extension, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return;
                    }
                }
            }
            CT_Default ct_Default = new CT_Default();
            ct_Default.SetParent(this, "Default");
            ct_Default.extension = new XlsxBaseAttr();
            ct_Default.LearnAttribute("Extension", extension, ct_Default.extension, false, -1);
            ct_Default.contentType = new XlsxBaseAttr();
            ct_Default.LearnAttribute("ContentType", contentType, ct_Default.contentType, false, -1);
            // With no reader given, ct_Default goes into childNodeList, and the check above later
            // reaches it through customClass.
            this.AppendDefaultNodeList(null, ct_Default, -1, false);
            this.SetModify();
        }

        /// <summary>
        /// A part has one Override at most, so an existing one only takes the new content type.
        /// </summary>
        internal void CreateOverride(string partName, string contentType)
        {
            int childNo = -1;
            // An existing Override keeps its PartName exactly as written, slash and case included.
            // Passing "xl/Workbook.xml" where "/xl/workbook.xml" exists changes only that entry's
            // content type.
            CT_Override ct_Override = this.SearchOverrideName(partName, ref childNo);
            if (ct_Override == null)
            {
                ct_Override = new CT_Override();
                ct_Override.SetParent(this, "Override");
                ct_Override.partName = new XlsxBaseAttr();
                ct_Override.LearnAttribute("PartName", partName, ct_Override.partName, false, -1);
                ct_Override.contentType = new XlsxBaseAttr();
                ct_Override.LearnAttribute("ContentType", contentType, ct_Override.contentType, false, -1);
                this.mainNodeList.Add(ct_Override);
            }
            else
            {
                // An Override read without a ContentType attribute has no field yet. The field is
                // created empty first so that the value can be set below.
                if (ct_Override.contentType == null)
                {
                    ct_Override.contentType = new XlsxBaseAttr();
                    ct_Override.LearnAttribute("ContentType", null, ct_Override.contentType, false, -1);
                }
                ct_Override.contentType.value = contentType;
            }
            this.SetModify();
        }

        internal void CreateOverrideOfficedocument(string partName, string contentTypeSuffix)
        {
            // Nothing is put between prefix and suffix, so the suffix must supply its own leading
            // dot, as in ".theme+xml".
            this.CreateOverride(partName, "application/vnd.openxmlformats-officedocument" + contentTypeSuffix);
        }

        /// <summary>
        /// Part names are compared without case and without the leading "/", because package
        /// entry names (XmlsEntry.fullName) are passed here without it.
        /// </summary>
        internal CT_Override SearchOverrideName(string partName, ref int childNo)
        {
            // Reset first so that every miss, a null name included, reports -1 to the caller.
            childNo = -1;
            if (partName == null)
            {
                return null;
            }
            // Both sides lose their leading slashes, so "/xl/styles.xml" and "XL/Styles.xml"
            // match. The first match is returned, and childNo is set to its index in mainNodeList.
            string name = partName.TrimStart('/');
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                CT_Override ct_Override = (CT_Override)this.mainNodeList[i];
                if (XlsxBaseAttr.IsValid(ct_Override.partName)
                    && string.Compare(ct_Override.partName.value.TrimStart('/'), name, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    childNo = i;
                    return ct_Override;
                }
            }
            return null;
        }

        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            return this.SetDefaultElementData(entry, xml, namespaceURI);
        }
    }
}
