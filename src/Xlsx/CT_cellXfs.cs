/*
 * Reads a cellXfs or cellStyleXfs element into CT_xf children and finds a style by value.
 * GetElementData keeps the element's attributes, parses each xf child as a CT_xf and passes any
 * other child to AppendDefaultNodeList. SearchXfNo then compares an XFKey with the xfKey of each
 * parsed xf in turn and returns the first matching position, which is the index a cell's style
 * refers to.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;

    /// <summary>
    /// The cellXfs or cellStyleXfs list. Items stay in document order, because a cell's
    /// style index is the position of its xf.
    /// </summary>
    internal class CT_cellXfs : XlsxBase
    {
        public CT_cellXfs()
            : base()
        {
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
                // Moves the reader from its last attribute back to the element, because
                // IsEmptyElement is false on an attribute node.
                reader.MoveToElement();
            }
            // An empty element has no end tag, so reading on would take in the parent's next
            // siblings.
            if (reader.IsEmptyElement == true)
            {
                return true;
            }
            while (reader.Read())
            {
                // The first EndElement at this level is taken as this element's close, so each
                // child handler must leave the reader on its own child's last node.
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "xf":
                            this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_xf>(reader);
                            break;
                        default:
                            this.AppendDefaultNodeList(reader, null, -1, false);
                            break;
                    }
                }
            }
            return true;
        }

        internal int SearchXfNo(XFKey key)
        {
            for (int i = 0, end = this.mainNodeList.Count; i < end; ++i)
            {
                // Linear scan where the first match wins: equal xf entries at positions 3 and 7
                // give 3, and no match gives -1.
                if (((CT_xf)this.mainNodeList[i]).xfKey.IsSame(key) == true)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Two xf entries with the same ids and the same alignment and protection text are one style.
    /// </summary>
    internal class XFKey
    {
        internal int numFmtId;
        internal int fontId;
        internal int fillId;
        internal int borderId;
        internal int xfId;
        internal string alignment;
        internal string protection;

        public XFKey()
        {
        }

        internal bool IsSame(XFKey key)
        {
            // A null key never matches, and string.Equals treats two nulls as equal but null and
            // an empty string as different, so a missing alignment matches only another missing
            // one.
            return key != null
                && this.numFmtId == key.numFmtId
                && this.fontId == key.fontId
                && this.fillId == key.fillId
                && this.borderId == key.borderId
                && this.xfId == key.xfId
                && string.Equals(this.alignment, key.alignment)
                && string.Equals(this.protection, key.protection);
        }
    }
}
