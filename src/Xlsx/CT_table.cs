/*
 * Reads the root element of a table part, keeping id as a typed attribute and learning every other
 * attribute and child element unchanged so they are written back as read.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    using JalvoRia.ExcelCreator;
    /// <summary>
    /// A table part. Only its id is needed, to number a new table after the existing ones.
    /// </summary>
    internal class CT_table : XlsxBase
    {
        internal XlsxBaseAttr id;

        public CT_table()
            : base()
        {
        }

        /// <summary>
        /// Builds the node straight from a reader placed on the table element, after linking it to
        /// its parent.
        /// </summary>
        public CT_table(XmlReader reader, XlsxBase parent)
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
                        // id is held apart so its value can be read without searching the learned
                        // attributes; a table without an id leaves the field null.
                        case "id":
                            this.GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.id, reader);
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
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // No child is typed, so the switch sends every element to the default list.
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
