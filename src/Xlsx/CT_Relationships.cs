/*
 * Holds the relationship list of one part. Reading puts each Relationship into mainNodeList as a
 * CT_Relationship and keeps anything else as read. CreateRelationship appends new entries with the
 * next free rId and marks the list modified. SetElementData hands writing to the shared base
 * routine.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// The relationships of one part, each Relationship element kept in mainNodeList.
    /// </summary>
    internal class CT_Relationships : XlsxBase
    {
        public CT_Relationships()
            : base()
        {
        }

        public CT_Relationships(XmlReader reader, XlsxBase parent)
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
                        case "Relationship":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_Relationship>(reader);
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Appends a relationship of type relationshipBase + type. Its Id is "rId" with one above
        /// the highest number among the existing "rIdN" ids, so it cannot clash with them.
        /// </summary>
        internal CT_Relationship CreateRelationship(string type, string target, string relationshipBase)
        {
            // Only ids made of "rId" followed by plain digits count. NumberStyles.None rejects
            // signs and spaces, the prefix check is case-sensitive, and a number too large for int
            // fails to parse, so all such ids are skipped. With rId1, rId7 and rIdA present, maxId
            // ends at 7 and the new id is rId8; with no ids at all, it is rId1.
            int maxId = 0;
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                // The cast expects every mainNodeList entry to be a CT_Relationship, which is the
                // type both reading and CreateRelationship add.
                CT_Relationship exists = (CT_Relationship)this.mainNodeList[i];
                int idNo;
                if (XlsxBaseAttr.IsValid(exists.Id)
                    && exists.Id.value.StartsWith("rId", System.StringComparison.Ordinal)
                    && int.TryParse(exists.Id.value.Substring(3), System.Globalization.NumberStyles.None, null, out idNo)
                    && idNo > maxId)
                {
                    maxId = idNo;
                }
            }
            CT_Relationship relationship = new CT_Relationship();
            relationship.SetParent(this, "Relationship");
            relationship.Id = new XlsxBaseAttr();
            relationship.LearnAttribute("Id", "rId" + (maxId + 1).ToString(), relationship.Id, false, -1);
            relationship.Type = new XlsxBaseAttr();
            // The two strings are joined with nothing between them, so relationshipBase must end
            // with its own separator. For example, a base ending in "/" with type "styles" gives
            // that base followed by "styles".
            relationship.LearnAttribute("Type", relationshipBase + type, relationship.Type, false, -1);
            relationship.Target = new XlsxBaseAttr();
            relationship.LearnAttribute("Target", target, relationship.Target, false, -1);
            this.mainNodeList.Add(relationship);
            this.SetModify();
            // The new relationship is returned so the caller can read the Id it was given.
            return relationship;
        }

        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            return this.SetDefaultElementData(entry, xml, namespaceURI);
        }
    }
}
