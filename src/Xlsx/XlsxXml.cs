using System.Xml;

namespace JalvoRia.Xlsx
{
	/// <summary>
	/// The reader a part is parsed from, the writer it is written with, and the temporary file
	/// that holds what was written.
	/// </summary>
	internal class XlsxXml
	{
		internal XmlReader reader;
		internal XmlWriter writer;
		internal string namespaceURI;
		internal bool isStrict;
		internal TemporaryFile temporaryFile;

		public XlsxXml()
		{
		}

		/// <summary>
		/// Moves the reader past the declaration to the root element, so that its namespace can
		/// be read and parsing starts on it.
		/// </summary>
		internal void Attach()
		{
			if (reader != null) {
				reader.MoveToContent();
			}
		}
	}
}
