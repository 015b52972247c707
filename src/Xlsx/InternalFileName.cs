using System.Collections.Generic;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// The path of a part inside the package, without a leading "/", such as
    /// "xl/worksheets/sheet1.xml".
    /// </summary>
    internal class InternalFileName
    {
        internal string fileName;

        public InternalFileName(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// The relationships part of this part: "xl/worksheets/_rels/sheet1.xml.rels".
        /// </summary>
        internal string GetRelationsipsFileName()
        {
            int slash = this.fileName.LastIndexOf('/');
            return this.fileName.Substring(0, slash + 1) + "_rels/" + this.fileName.Substring(slash + 1) + ".rels";
        }

        /// <summary>
        /// Resolves a relationship target against the folder of this part and keeps the result,
        /// so "../drawings/drawing1.xml" from "xl/worksheets/sheet1.xml" gives
        /// "xl/drawings/drawing1.xml". A target starting with "/" is taken from the package root.
        /// </summary>
        internal void ReNewFileName(string target)
        {
            string path;
            if (target.StartsWith("/"))
            {
                path = target.Substring(1);
            }
            else
            {
                int slash = this.fileName.LastIndexOf('/');
                path = this.fileName.Substring(0, slash + 1) + target;
            }
            List<string> segments = new List<string>();
            foreach (string segment in path.Split('/'))
            {
                if (segment.Length == 0 || segment == ".")
                {
                    continue;
                }
                if (segment == "..")
                {
                    if (segments.Count > 0)
                    {
                        segments.RemoveAt(segments.Count - 1);
                    }
                    continue;
                }
                segments.Add(segment);
            }
            this.fileName = string.Join("/", segments);
        }
    }
}
