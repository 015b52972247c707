/*
 * Holds a generic XML element tree for one part of a spreadsheet package, read from an XmlReader
 * and written back through xml.writer. Reading puts attributes into attributeList, each child
 * element into childNodeList (recursing into it) and text into nodeValue; subclasses can also
 * collect typed children into mainNodeList or attach a typed object as a wrapper's customClass,
 * which is then written in the wrapper's place. SetDefaultElementData writes the whole tree in one
 * pass. The header and footer pair splits a worksheet around sheetData, so rows can be written
 * straight into the open writer between the two calls. SetModify marks a node and its ancestors as
 * changed.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using JalvoRia.ExcelCreator;

namespace JalvoRia.Xlsx {

	/// <summary>
	/// XLSX独自基本クラス
	/// </summary>
	internal class XlsxBase : SortArray<XlsxBase>
	{

		// XlsxBase private
		internal bool modify = false;

		// XlsxBase ExtendFlags
		protected const int BASEFLAG_NoExportByCountZero = 0x0001;		// 子ノードが存在しない場合には出力しない
		/// <summary>
		/// Bit set tested by every writer: when BASEFLAG_NoExportByCountZero is set, the node is
		/// written only if GetMainChildCount is above zero.
		/// </summary>
		internal byte baseExtendFlags = 0;

		/// <summary>
		/// May carry a prefix; writers split it at the first colon, and only at an index above
		/// zero, to choose the prefix and namespace.
		/// </summary>
		internal string nodeName;
		/// <summary>
		/// Text content, written after all children; AppendDefaultChildNodeList keeps only the last
		/// text or significant whitespace node it sees.
		/// </summary>
		internal string nodeValue;

		/// <summary>
		/// Ordered attributes; names can repeat unless LearnAttribute is called with reLearn.
		/// </summary>
		internal List<XlsxBaseAttr> attributeList = new List<XlsxBaseAttr>();
		/// <summary>
		/// Every child element in document order, as generic wrappers; a wrapper whose customClass
		/// is set is written through that object instead.
		/// </summary>
		internal List<XlsxBase> childNodeList = new List<XlsxBase>();
		/// <summary>
		/// Typed children collected by subclasses; this is the default list for the SortArray
		/// helpers and the one GetMainChildCount counts.
		/// </summary>
		internal List<XlsxBase> mainNodeList = new List<XlsxBase>();

		/// <summary>
		/// When non-empty, SetDefaultElementData writes these in place of attributeList, by plain
		/// name with no prefix mapping.
		/// </summary>
		internal LinkedList<XlsxBaseAttr> attributeLinkList = new LinkedList<XlsxBaseAttr>();
		/// <summary>
		/// When non-empty, SetDefaultElementData uses this as the child order instead of
		/// childNodeList, and the worksheet placement of mainNodeList is skipped.
		/// </summary>
		internal LinkedList<XlsxBase> childNodeLinkList = new LinkedList<XlsxBase>();

		internal XlsxBase customClass;
		internal XlsxBase parent;

		public XlsxBase()
		{
		}

		/// <summary>
		/// Only links the parent and takes the reader's current name; attributes and content are
		/// read afterwards by AppendDefaultNodeList.
		/// </summary>
		public XlsxBase(XmlReader reader, XlsxBase parent)
		{
			this.SetParent(parent, null);
			this.SetOriginalNodeName(reader);
		}

		/// <summary>
		/// Runs once per object through the base disposed flag; it clears and drops the three
		/// lists, but does not dispose the child nodes they hold or clear the linked lists.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed) {
				if (disposing) {
					this.attributeList.Clear();
					this.attributeList = null;
					this.mainNodeList.Clear();
					this.mainNodeList = null;
					this.childNodeList.Clear();
					this.childNodeList = null;
				}
			}
			base.Dispose(disposing);
		}

		// ------------
		// MacroS
		// ------------

		/// <summary>
		/// 親ノードをセットします。
		/// </summary>
		/// <param name="name">Name.</param>
		internal void SetParent(XlsxBase parent, string name = null)
		{
			// A null name keeps the current nodeName.
			this.parent = parent;
			if (name != null) {
				this.nodeName = name;
			}
		}

		/// <summary>
		/// 変更フラグを親ノードまで設定します。
		/// </summary>
		internal void SetModify()
		{
			this.modify = true;
			// Climbing stops at the first ancestor that is already flagged, on the rule that its
			// own ancestors are flagged too; a flag set straight on the field, as Copy does, does
			// not reach the ancestors.
			if (this.parent != null && !this.parent.modify) {
				this.parent.SetModify();
			}
		}

		// ------------
		// GetElementDataS
		// ------------

		/// <summary>
		/// 指定のエレメントデータを取得します。
		/// </summary>
		/// <param name="reader">xmlリーダー</param>
		/// <returns>処理に成功した場合は、true</returns>
		internal virtual bool GetElementData(XmlReader reader)
		{
			// The reader must be on this element's start tag. Each nested element is read in full
			// by AppendDefaultNodeList, so the first EndElement met here is this element's own.
			// Text directly inside is ignored here, unlike AppendDefaultChildNodeList.
			SetOriginalNodeName(reader);

			for (int cnt = reader.AttributeCount, j = 0; j < cnt; j++) {
				reader.MoveToAttribute(j);
				this.LearnAttribute(reader.Name, reader.Value, null, false, -1);
			}
			// Returns the reader from the last attribute to the element, so IsEmptyElement and
			// Read act on the element itself.
			reader.MoveToElement();

			// A self-closing element has no end tag, so reading on would consume the content of
			// following siblings.
			if (reader.IsEmptyElement) {
				return true;
			}

			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader, null, -1, false);
				}
			}

			return true;
		}

		/// <summary>
		/// 指定のエレメントデータを出力します。
		/// </summary>
		/// <param name="xml">XLSX出力用とりまとめ用クラス</param>
		/// <param name="namespaceURI">Namespace URI.</param>
		/// <returns>処理に成功した場合は、true</returns>
		internal virtual bool SetElementData(XlsxXml xml, string namespaceURI)
		{
			// Default output; subclasses override this to write their own content.
			return SetDefaultElementData(xml, namespaceURI);
		}

		// ------------
		// Elements
		// ------------

		internal bool LearnAttribute(string name, string value,
			XlsxBaseAttr customAttr = null, bool reLearn = false, int insertPosition = -1)
		{
			// With reLearn, an existing attribute of the same name is replaced at its position by
			// customAttr or a fresh one, which takes value when one is given. Otherwise a new entry
			// is added, so duplicates are possible.
			if (reLearn) {
				int max = attributeList.Count;
				for (int i = 0; i < max; i++) {
					if (string.Compare(name, attributeList[i].name) == 0) {
						attributeList[i] =
							customAttr != null ? customAttr : new XlsxBaseAttr();
						// A customAttr with no name takes the searched name; a named one keeps its
						// own.
						if (string.IsNullOrEmpty(attributeList[i].name)) {
							attributeList[i].name = name;
						}
						if (value != null) {
							attributeList[i].value = value;
						}
						return true;
					}
				}
			}

			// Unlike the reLearn path, this always overwrites the name of a supplied customAttr.
			XlsxBaseAttr aa = customAttr != null ? customAttr : new XlsxBaseAttr();
			aa.name = name;
			if (value != null) {
				aa.value = value;
			}
			// A negative position appends; a position past Count makes List.Insert throw.
			if (insertPosition < 0) {
				attributeList.Add(aa);
			} else {
				attributeList.Insert(insertPosition, aa);
			}

			return true;
		}

		/// <summary>
		/// Removes only the first attribute whose name compares equal and returns false when none
		/// does.
		/// </summary>
		internal bool RemoveAttribute(string name)
		{
			int max = attributeList.Count;
			for (int i = 0; i < max; i++) {
				if (string.Compare(name, attributeList[i].name) == 0) {
					attributeList.RemoveAt(i);
					return true;
				}
			}

			return false;
		}

		// ------------
		// Default Node
		// ------------

		internal int SearchDefaultNodeList(string name)
		{
			// Compares against the customClass name when one is set, otherwise against the
			// wrapper's own name, and returns the first matching index or -1.
			if (name == null) {
				return -1;
			}

			int max = childNodeList.Count;
			for (int i = 0; i < max; i++) {
				string nn = childNodeList[i].customClass != null ?
					childNodeList[i].customClass.nodeName : childNodeList[i].nodeName;
				if (nn != null && string.Compare(nn, name) == 0) {
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// A wrapper is always created and put into childNodeList, even when cc is given. The
		/// reader can be null, as CreateChild and CreateColor pass, as long as cc is set. Example:
		/// insertPosition 2 with insertNext becomes 3; with Count 3 that is past the end, so the
		/// wrapper is appended. A negative position ignores insertNext.
		/// </summary>
		internal bool AppendDefaultNodeList(XmlReader reader,
			XlsxBase cc = null, int insertPosition = -1, bool insertNext = false)
		{
			XlsxBase elem = new XlsxBase(reader, this);
			elem.customClass = cc;
			if (insertPosition >= 0) {
				if (insertNext) {
					insertPosition++;
				}
			}
			if (insertPosition < 0 || insertPosition >= childNodeList.Count) {
				childNodeList.Add(elem);
			} else {
				childNodeList.Insert(insertPosition, elem);
			}
			// With no custom class, the wrapper reads the rest of the element itself; with one,
			// the caller has already read the element into cc through GetElementData.
			if (cc == null) {
				elem.AppendDefaultChildNodeList(reader);
			}
			// Any text left on the reader's current node goes to cc when present, since cc is the
			// object that gets written.
			if (cc != null) elem = cc;
			if (reader != null && !string.IsNullOrEmpty(reader.Value)) {
				elem.nodeValue = reader.Value;
			}
			return true;
		}

		/// <summary>
		/// A null entry gives TemporaryFile a null path. The previous temporary file on xml is
		/// disposed and replaced even if writing then fails, and any exception makes the result
		/// false.
		/// </summary>
		internal bool SetDefaultElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
		{
			string temporaryPath = null;
			if (entry != null) temporaryPath = entry.temporaryPath;

			TemporaryFile tempFile = new TemporaryFile(temporaryPath);
			if (xml.temporaryFile != null) xml.temporaryFile.Dispose();
			xml.temporaryFile = tempFile;
			// The file is created and closed before XmlWriter.Create opens it again by its name.
			tempFile.Create(false);
			tempFile.Close();

			bool ret = false;
			try {
				XmlWriterSettings settings = new XmlWriterSettings();
				// UTF8Encoding(false) writes no byte order mark.
				settings.Encoding = new System.Text.UTF8Encoding(false);
				// The using block disposes the writer, which flushes the file, but xml.writer
				// still refers to the disposed writer afterwards.
				using (xml.writer = XmlWriter.Create(tempFile.GetFileName(), settings)) {
					// Passing true makes the declaration standalone="yes".
					xml.writer.WriteStartDocument(true);
					ret = SetDefaultElementData(xml, namespaceURI);
				}
			} catch {
				return false;
			}
			return ret;
		}

		internal bool SetDefaultHeaderElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
		{
			// Marks a direct write as started; SetDefaultFooterElementData refuses to run unless
			// this is set.
			entry.isWritingDirect = true;

			string temporaryPath = null;
			if (entry != null) temporaryPath = entry.temporaryPath;

			TemporaryFile tempFile = new TemporaryFile(temporaryPath);
			if (xml.temporaryFile != null) xml.temporaryFile.Dispose();
			xml.temporaryFile = tempFile;
			tempFile.Create(false);
			tempFile.Close();

			bool ret = false;
			try {
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = new System.Text.UTF8Encoding(false);
				// Unlike the full write, the writer is not disposed here; it stays open in
				// xml.writer so rows can be written before the footer call closes it.
				xml.writer = XmlWriter.Create(tempFile.GetFileName(), settings);
				xml.writer.WriteStartDocument(true);
				ret = SetDefaultHeaderElementData(xml, namespaceURI);
			} catch {
				return false;
			}
			return ret;
		}

		internal bool SetDefaultFooterElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
		{
			// The footer needs a header write that is still open.
			if (!entry.isWritingDirect) return false;

			// Closes a row element that a caller left open before sheetData and the rest are
			// closed.
			if (entry.isWritingRow) {
				xml.writer.WriteEndElement();
			}
			entry.isWritingRow = false;

			bool ret = false;
			try {
				ret = SetDefaultFooterElementData(xml, namespaceURI);
				// Closing the writer also ends the elements the footer left open, including this
				// node's own element.
				xml.writer.Close();
				xml.writer = null;
			} catch {
				return false;
			}

			// Stays set when the footer write throws.
			entry.isWritingDirect = false;

			return ret;
		}

		/// <summary>
		/// Writes the tree into memory and copies the bytes to entry.fileData; when an exception is
		/// thrown, the method returns false and entry is left unchanged.
		/// </summary>
		internal bool SetDefaultElementDataOnMemory(XmlsEntry entry, XlsxXml xml, string namespaceURI)
		{
			bool ret;
			MemoryStream ms = new MemoryStream();
			try {
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = new System.Text.UTF8Encoding(false);
				using (xml.writer = XmlWriter.Create(ms, settings)) {
					xml.writer.WriteStartDocument(true);
					ret = SetDefaultElementData(xml, namespaceURI);
				}
			} catch {
				return false;
			}

			if (ms != null) {
				// GetBuffer returns the stream's whole internal array, which can be longer than
				// the data, so exactly Length bytes are copied.
				byte[] byteData = ms.GetBuffer();
				entry.fileData = new byte[ms.Length];
				entry.fileDataSize = (UInt32)ms.Length;
				Array.Copy(byteData, entry.fileData, ms.Length);
				ms.Dispose();
				ms = null;
			}
			return ret;
		}

		/// <summary>
		/// Writes in order: start tag, attributes, the compact c and si forms, children,
		/// mainNodeList, text, end tag. namespaceURI is passed down unchanged to every descendant.
		/// </summary>
		internal bool SetDefaultElementData(XlsxXml xml, string namespaceURI)
		{
			#region START
			// Example: "xdr:wsDr" splits into prefix "xdr" and local name "wsDr", and xml.isStrict
			// chooses between the two URIs. A prefix not listed passes a null namespace to the
			// writer.
			int delim = nodeName.IndexOf(":");
			if (delim > 0) {
				string prefix = nodeName.Substring(0, delim);
				string localName = nodeName.Substring(delim + 1, nodeName.Length - (delim + 1));
				string nsURI = null;

				switch (prefix) {
					// Excel Book Standard
					case "x15ac":
						nsURI = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/ac";
						break;
					case "xdr":
						nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/drawingml/spreadsheetDrawing" : "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
						break;
					case "a14":
						nsURI = "http://schemas.microsoft.com/office/drawing/2010/main";
						break;
					case "mc":
						nsURI = "http://schemas.openxmlformats.org/markup-compatibility/2006";
						break;
					case "c":
						nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/drawingml/chart" : "http://schemas.openxmlformats.org/drawingml/2006/chart";
						break;
					case "m":
						nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/officeDocument/math" : "http://schemas.openxmlformats.org/officeDocument/2006/math";
						break;
					case "sle":
						nsURI = "http://schemas.microsoft.com/office/drawing/2010/slicer";
						break;
					case "dgm":
						nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/drawingml/diagram" : "http://schemas.openxmlformats.org/drawingml/2006/diagram";
						break;
					default:
						break;
				}

				xml.writer.WriteStartElement(prefix, localName, nsURI);
			} else {
				xml.writer.WriteStartElement(nodeName, namespaceURI);
			}

			if (attributeLinkList.Count > 0) {

				foreach (XlsxBaseAttr attr in attributeLinkList) {
					// Attributes with an empty name or an empty or null value are not written.
					if (attr.name.Length > 0 && !string.IsNullOrEmpty(attr.value)) {
						xml.writer.WriteAttributeString(attr.name, attr.value);
					}
				}

			} else {

				foreach (XlsxBaseAttr attr in attributeList) {
					if (attr.name.Length > 0 && !string.IsNullOrEmpty(attr.value)) {
						string name = attr.name;
						// Only "r" falls through to the shared write below; the other listed
						// prefixes write with fixed URIs and continue, "xmlns" and "xml" pass a
						// null namespace, and any other prefixed attribute is not written at all.
						delim = attr.name.IndexOf(":");
						if (delim > 0) {
							string prefix = attr.name.Substring(0, delim);
							string nsURI = null;
							switch (prefix) {
								case "r":
									nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/officeDocument/relationships" : "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
									break;
								case "mc":
									name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
									xml.writer.WriteAttributeString(prefix, name,
										"http://schemas.openxmlformats.org/markup-compatibility/2006", attr.value);
									continue;
								case "x14ac":
									name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
									xml.writer.WriteAttributeString(prefix, name,
										"http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac", attr.value);
									continue;
								case "x15ac":
									name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
									xml.writer.WriteAttributeString(prefix, name,
										"http://schemas.microsoft.com/office/spreadsheetml/2010/11/ac", attr.value);
									continue;
								case "xmlns":
									name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
									xml.writer.WriteAttributeString(prefix, name, null, attr.value);
									continue;
								case "xml":
									name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
									xml.writer.WriteAttributeString(prefix, name, null, attr.value);
									continue;
								case "xm":
									name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
									xml.writer.WriteAttributeString(prefix, name,
										"http://schemas.microsoft.com/office/excel/2006/main", attr.value);
									continue;
								case "o":
									name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
									xml.writer.WriteAttributeString(prefix, name,
										"urn:schemas-microsoft-com:office:office", attr.value);
									continue;
								case "v":
									name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
									xml.writer.WriteAttributeString(prefix, name,
										"urn:schemas-microsoft-com:vml", attr.value);
									continue;
								case "c":
									name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
									xml.writer.WriteAttributeString(prefix, name,
										"http://schemas.openxmlformats.org/drawingml/2006/chart", attr.value);
									continue;
								default:
									continue;
							}
							// Example: "r:id" is written as local name "id" under the
							// relationships URI chosen by xml.isStrict.
							name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
							xml.writer.WriteAttributeString(prefix, name, nsURI, attr.value);
						} else {
							xml.writer.WriteAttributeString(attr.name, attr.value);
						}
					}
				}
			}
			#endregion

			#region COMPLEX_ATTRIBUTE
			// プロパティー属性
			//	子ノードが存在しない場合には出力しない
			if (this.mainNodeList.Count == 0) {
				// A CT_c in value mode 1 writes its formula, then a v element holding vStr or,
				// when vStr is empty, vValue; it then closes v and c and returns, so any children
				// and nodeValue are skipped. Other modes fall through to the generic path.
				if (string.Compare(nodeName, "c") == 0) {
					if (GetType() == typeof(CT_c)) {
						CT_c CC = (CT_c)this;
						if (CC.f != null) {
							CC.f.SetElementData(xml, namespaceURI);
						}
						if (CC.vMode == 1) {
							xml.writer.WriteStartElement("v", namespaceURI);
							if (CC.vStr != "") {
								xml.writer.WriteString(CC.vStr);
							} else {
								xml.writer.WriteString(CC.vValue.ToString());
							}
							xml.writer.WriteEndElement();
							xml.writer.WriteEndElement();
							return true;
						}
					}
				} else if (string.Compare(nodeName, "si") == 0) {
					// Any node named si reaching this point must be a CT_si, or the cast throws.
					CT_si CC = (CT_si)this;
					// A positive vMode writes the text through GetControlString in a t element,
					// with xml:space="preserve" only for mode 2, then phoneticPr with fontId from
					// vParam, closes si and returns.
					if (CC.vMode > 0) {
						xml.writer.WriteStartElement("t", namespaceURI);
						if (CC.vMode == 2) {
							xml.writer.WriteAttributeString("xml", "space", null, "preserve");
						}
						xml.writer.WriteString(XlsxShared.GetControlString(CC.vValue));
						xml.writer.WriteEndElement();

						xml.writer.WriteStartElement("phoneticPr", namespaceURI);
						xml.writer.WriteAttributeString("fontId", CC.vParam.ToString());
						xml.writer.WriteEndElement();

						xml.writer.WriteEndElement();
						return true;
					}
				}
			}
			#endregion

			#region SHEETDATA
			// sheetData
			int phoneticIndex = -1;
			int max = 0;
			// phoneticIndex stays -1 until the worksheet's mainNodeList has been written, so that
			// happens at most once.
			if (childNodeLinkList.Count > 0) {
				foreach (XlsxBase child1 in childNodeLinkList) {
					if (child1.customClass != null) {
						if ((child1.customClass.baseExtendFlags & XlsxBase.BASEFLAG_NoExportByCountZero) == 0 || child1.customClass.GetMainChildCount() > 0) {
							child1.customClass.SetDefaultElementData(xml, namespaceURI);
						}
					} else {
						if ((child1.baseExtendFlags & XlsxBase.BASEFLAG_NoExportByCountZero) == 0 || child1.GetMainChildCount() > 0) {
							child1.SetDefaultElementData(xml, namespaceURI);
						}
					}
				}
			} else {
				max = childNodeList.Count;
				for (int index = 0; index < max; index++) {
					XlsxBase child2 = childNodeList[index];
					if (child2.customClass != null) {
						child2 = child2.customClass;
					}
					if ((child2.baseExtendFlags & XlsxBase.BASEFLAG_NoExportByCountZero) == 0 || child2.GetMainChildCount() > 0) {
						child2.SetDefaultElementData(xml, namespaceURI);
						// For a worksheet with typed children, mainNodeList is written right after
						// the first written child that is phoneticPr or is followed by
						// printOptions or pageMargins. Example: [sheetPr, dimension, sheetData,
						// printOptions] writes it after sheetData. Math.Min makes the last child
						// look at itself. The lookahead reads the wrapper's own name, not its
						// customClass name. If no child matches, the worksheet's mainNodeList is
						// not written.
						if (mainNodeList.Count > 0 && string.Compare(nodeName, "worksheet") == 0 && phoneticIndex == -1) {
							if (string.Compare(child2.nodeName, "phoneticPr") == 0
									|| string.Compare(childNodeList[Math.Min(index + 1, max - 1)].nodeName, "printOptions") == 0
									|| string.Compare(childNodeList[Math.Min(index + 1, max - 1)].nodeName, "pageMargins") == 0) {
								phoneticIndex = index;
								foreach (XlsxBase child in mainNodeList) {
									child.SetElementData(xml, namespaceURI);
								}
							}
						}
					}
				}
			}

			max = mainNodeList.Count;
			// For any element other than a worksheet, the typed children follow all default
			// children.
			if (max > 0 && string.Compare(nodeName, "worksheet") != 0) {
				foreach (XlsxBase child in mainNodeList) {
					child.SetElementData(xml, namespaceURI);
				}
			}
			#endregion

			if (!string.IsNullOrEmpty(nodeValue)) {
				// Only a t element's text goes through GetControlString; other text is written
				// unchanged.
				if (string.Compare(nodeName, "t") == 0) {
					xml.writer.WriteString(XlsxShared.GetControlString(nodeValue));
				} else {
					xml.writer.WriteString(nodeValue);
				}
			}

			// END
			xml.writer.WriteEndElement();

			return true;
		}

		/// <summary>
		/// Writes this element's start tag and attributes, then each writable child up to
		/// sheetData, and opens sheetData. Both elements are left open. Written children are
		/// removed from childNodeList, so a tree can go through the header only once, and the
		/// footer writes only what is left.
		/// </summary>
		internal bool SetDefaultHeaderElementData(XlsxXml xml, string namespaceURI)
		{
			#region START
			int delim = nodeName.IndexOf(":");
			if (delim > 0) {
				string prefix = nodeName.Substring(0, delim);
				string localName = nodeName.Substring(delim + 1, nodeName.Length - (delim + 1));
				string nsURI = null;

				switch (prefix) {
					// Excel Book Standard
					case "x15ac":
						nsURI = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/ac";
						break;
					case "xdr":
						nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/drawingml/spreadsheetDrawing" : "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
						break;
					case "a14":
						nsURI = "http://schemas.microsoft.com/office/drawing/2010/main";
						break;
					case "mc":
						nsURI = "http://schemas.openxmlformats.org/markup-compatibility/2006";
						break;
					case "c":
						nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/drawingml/chart" : "http://schemas.openxmlformats.org/drawingml/2006/chart";
						break;
					case "m":
						nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/officeDocument/math" : "http://schemas.openxmlformats.org/officeDocument/2006/math";
						break;
					case "sle":
						nsURI = "http://schemas.microsoft.com/office/drawing/2010/slicer";
						break;
					case "dgm":
						nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/drawingml/diagram" : "http://schemas.openxmlformats.org/drawingml/2006/diagram";
						break;
					default:
						break;
				}

				xml.writer.WriteStartElement(prefix, localName, nsURI);
			} else {
				xml.writer.WriteStartElement(nodeName, namespaceURI);
			}

			foreach (XlsxBaseAttr attr in attributeList) {
				if (attr.name.Length > 0 && !string.IsNullOrEmpty(attr.value)) {
					string name = attr.name;
					delim = attr.name.IndexOf(":");
					if (delim > 0) {
						string prefix = attr.name.Substring(0, delim);
						string nsURI = null;
						switch (prefix) {
							case "r":
								nsURI = xml.isStrict ? "http://purl.oclc.org/ooxml/officeDocument/relationships" : "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
								break;
							case "mc":
								name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
								xml.writer.WriteAttributeString(prefix, name,
									"http://schemas.openxmlformats.org/markup-compatibility/2006", attr.value);
								continue;
							case "x14ac":
								name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
								xml.writer.WriteAttributeString(prefix, name,
									"http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac", attr.value);
								continue;
							case "x15ac":
								name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
								xml.writer.WriteAttributeString(prefix, name,
									"http://schemas.microsoft.com/office/spreadsheetml/2010/11/ac", attr.value);
								continue;
							case "xmlns":
								name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
								xml.writer.WriteAttributeString(prefix, name, null, attr.value);
								continue;
							case "xml":
								name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
								xml.writer.WriteAttributeString(prefix, name, null, attr.value);
								continue;
							case "xm":
								name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
								xml.writer.WriteAttributeString(prefix, name,
										"http://schemas.microsoft.com/office/excel/2006/main", attr.value);
								continue;
							case "o":
								name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
								xml.writer.WriteAttributeString(prefix, name,
									"urn:schemas-microsoft-com:office:office", attr.value);
								continue;
							case "v":
								name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
								xml.writer.WriteAttributeString(prefix, name,
									"urn:schemas-microsoft-com:vml", attr.value);
								continue;
							case "c":
								name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
								xml.writer.WriteAttributeString(prefix, name,
									"http://schemas.openxmlformats.org/drawingml/2006/chart", attr.value);
								continue;
							default:
								continue;
						}
						name = attr.name.Substring(delim + 1, attr.name.Length - (delim + 1));
						xml.writer.WriteAttributeString(prefix, name, nsURI, attr.value);
					} else {
						xml.writer.WriteAttributeString(attr.name, attr.value);
					}
				}
			}

			#endregion

			// sheetData
			int max = childNodeList.Count;
			for (int i = 0; i < max; i++) {
				XlsxBase child = childNodeList[i];
				if (child.customClass != null) {
					child = child.customClass;
				}
				if ((child.baseExtendFlags & XlsxBase.BASEFLAG_NoExportByCountZero) == 0 || child.GetMainChildCount() > 0) {
					// RemoveAt together with i-- and max-- keeps the loop on the next entry.
					// Example: [sheetPr, dimension, sheetData, pageMargins] leaves [pageMargins].
					// Children skipped by the flag stay in the list for the footer.
					if (string.Compare(child.nodeName, "sheetData") != 0) {
						child.SetDefaultElementData(xml, namespaceURI);
						childNodeList.RemoveAt(i);
						max--;
						i--;
						continue;
					} else {
						// Only the sheetData start tag is written, without its attributes or
						// children; rows are written through xml.writer between the header and
						// footer calls.
						xml.writer.WriteStartElement(child.nodeName, namespaceURI);
						childNodeList.RemoveAt(i);
						break;
					}
				}
			}

			max = mainNodeList.Count;
			if (max > 0 && string.Compare(nodeName, "worksheet") != 0) {
				foreach (XlsxBase child in mainNodeList) {
					child.SetElementData(xml, namespaceURI);
				}
			}

			if (!string.IsNullOrEmpty(nodeValue)) {
				if (string.Compare(nodeName, "t") == 0) {
					xml.writer.WriteString(XlsxShared.GetControlString(nodeValue));
				} else {
					xml.writer.WriteString(nodeValue);
				}
			}

			// The element is not ended here; the footer and the writer's Close end it.
			return true;
		}

		internal bool SetDefaultFooterElementData(XlsxXml xml, string namespaceURI)
		{
			// Ends sheetData, which the header left open; if the header found no sheetData, this
			// ends this node's own element instead.
			xml.writer.WriteEndElement();

			int phoneticIndex = -1;
			int max = childNodeList.Count;
			// Writes the children the header left behind, with the same worksheet placement of
			// mainNodeList as the one-pass write.
			for (int i = 0; i < max; i++) {
				XlsxBase child = childNodeList[i];
				if (child.customClass != null) {
					child = child.customClass;
				}
				if ((child.baseExtendFlags & XlsxBase.BASEFLAG_NoExportByCountZero) == 0
						|| child.GetMainChildCount() > 0) {
					child.SetDefaultElementData(xml, namespaceURI);
					if (mainNodeList.Count > 0 && string.Compare(nodeName, "worksheet") == 0 && phoneticIndex == -1) {
						if (string.Compare(child.nodeName, "phoneticPr") == 0
								|| string.Compare(childNodeList[Math.Min(i + 1, max - 1)].nodeName, "printOptions") == 0
								|| string.Compare(childNodeList[Math.Min(i + 1, max - 1)].nodeName, "pageMargins") == 0) {
							phoneticIndex = i;
							foreach (XlsxBase child1 in mainNodeList) {
								child1.SetElementData(xml, namespaceURI);
							}
						}
					}
				}
			}

			max = mainNodeList.Count;
			if (max > 0 && string.Compare(nodeName, "worksheet") != 0) {
				foreach (XlsxBase child1 in mainNodeList) {
					child1.SetElementData(xml, namespaceURI);
				}
			}

			if (!string.IsNullOrEmpty(nodeValue)) {
				if (string.Compare(nodeName, "t") == 0) {
					xml.writer.WriteString(XlsxShared.GetControlString(nodeValue));
				} else {
					xml.writer.WriteString(nodeValue);
				}
			}

			return true;
		}

		// ------------
		// KeyChain
		// ------------

		internal virtual int GetMainChildCount()
		{
			return mainNodeList.Count;
		}

		internal void SetOriginalNodeName(string name)
		{
			if (name != null) {
				nodeName = name;
			}
		}

		internal void SetOriginalNodeName(XmlReader reader)
		{
			if (reader != null && reader.Name != null) {
				nodeName = reader.Name;
			}
		}

		internal XlsxBase CreateChild(string tagName)
		{
			// The child is registered as the customClass of a new wrapper in childNodeList, not in
			// mainNodeList, so it does not add to GetMainChildCount. The wrapper's own name stays
			// null, so SearchDefaultNodeList finds it by the child's name.
			XlsxBase child = new XlsxBase();
			child.SetParent(this, tagName);
			AppendDefaultNodeList(null, child, -1, false);
			return child;
		}

		// ------------
		// KeyChain MacroS
		// ------------

		internal override int AddChild(XlsxBase child, int insertPosition, IList<XlsxBase> items)
		{
			// A null list means mainNodeList; the same default applies to SortedAddChild and
			// BinarySearch.
			return base.AddChild(child, insertPosition, items != null ? items : mainNodeList);
		}

		internal override int SortedAddChild(XlsxBase child, IList<XlsxBase> items = null)
		{
			return base.SortedAddChild(child, items != null ? items : mainNodeList);
		}

		internal override int ChildCompare(XlsxBase item1, XlsxBase item2)
		{
			return base.ChildCompare(item1, item2);
		}

		internal bool RemoveChild(int index, int count)
		{
			// A count of zero or less passes the check and returns true without changing anything.
			if (index < 0 || index + count > GetMainChildCount()) {
				return false;
			}
			if (count > 0) {
				for (int i = 0; i < count; i++) {
					// Each removed child is disposed before the range is taken out of the list.
					XlsxBase child = mainNodeList[index + i];
					child.Dispose();
				}
				mainNodeList.RemoveRange(index, count);
			}

			return true;
		}

		internal bool IsSameKey(XlsxBase child, int index)
		{
			if (index < 0 || index >= GetMainChildCount()) {
				return false;
			}
			// True only when index is in range and ChildCompare rates the two as equal.
			if (ChildCompare(child, mainNodeList[index]) != 0) {
				return false;
			}

			return true;
		}

		internal int BinarySearch(XlsxBase child, SearchMode searchMode, IList<XlsxBase> items)
		{
			return base.BinarySearch(child, searchMode, items != null ? items : mainNodeList);
		}

		/// <summary>
		/// Appends to the existing lists, so it is meant for a fresh object. parent and customClass
		/// are shared references. Attributes are new objects holding the same strings.
		/// childNodeList is copied recursively into plain XlsxBase objects, which keep the source's
		/// parent reference. mainNodeList, the linked lists and baseExtendFlags are not copied.
		/// </summary>
		internal void Copy(XlsxBase s)
		{
			modify = s.modify;
			this.nodeName = s.nodeName;
			this.nodeValue = s.nodeValue;
			this.parent = s.parent;
			this.customClass = s.customClass;
			{
				int i;
				int max = s.attributeList.Count;
				for (i = 0; i < max; i++) {
					XlsxBaseAttr d = new XlsxBaseAttr();
					d.name = s.attributeList[i].name;
					d.value = s.attributeList[i].value;
					this.attributeList.Add(d);
				}
			}
			{
				int i;
				int max = s.childNodeList.Count;
				for (i = 0; i < max; i++) {
					XlsxBase d = new XlsxBase();
					d.Copy(s.childNodeList[i]);
					this.childNodeList.Add(d);
				}
			}
		}

		/// <summary>
		/// A null color gives null and changes nothing. The name defaults to "color". The color
		/// node is registered through a wrapper in childNodeList, and this node and its ancestors
		/// are marked modified.
		/// </summary>
		internal CT_color CreateColor(ColorDefine col, string name)
		{
			if (col == null) {
				return null;
			}

			CT_color color = new CT_color();
			color.SetParent(this, name != null ? name : "color");
			color.colorDefine = col;
			color.KeyToTag();
			AppendDefaultNodeList(null, color, -1, false);

			SetModify();

			return color;
		}

		internal XlsxBase GetFirstChild()
		{
			// Both ends read mainNodeList and return null when it is empty.
			if (GetMainChildCount() == 0) {
				return null;
			}

			return mainNodeList[0];
		}

		internal XlsxBase GetLastChild()
		{
			if (GetMainChildCount() == 0) {
				return null;
			}

			return mainNodeList[GetMainChildCount() - 1];
		}

		/// <summary>
		/// Keeps the first typed child named name and removes, disposing them, the run of
		/// same-named children directly after it. The scan stops at the first different name after
		/// a match. Example: [a, b, b, b, c, b] with "b" returns index 1 and removes indices 2 and
		/// 3; the last b stays. Returns null when no child matches, and marks the node modified
		/// whenever one does, even if nothing is removed.
		/// </summary>
		internal XlsxBase KeepOnlyOneChild(string name)
		{
			int max = GetMainChildCount();
			if (max < 1) {
				return null;
			}

			int dleteIndex = -1;
			int dleteCount = 0;
			XlsxBase ret = null;
			for (int i = 0; i < max; i++) {
				XlsxBase child = mainNodeList[i];
				if (child != null && child.nodeName != null && string.Compare(child.nodeName, name) == 0) {
					if (ret == null) {
						ret = child;
						continue;
					} else {
						if (dleteIndex == -1) {
							dleteIndex = i;
						}
						dleteCount++;
					}
					continue;
				}
				if (ret != null) {
					break;
				}
			}
			if (ret == null) {
				return null;
			}

			SetModify();
			if (dleteCount != 0) {
				RemoveChild(dleteIndex, dleteCount);
			}

			return ret;
		}

		// ------------
		// for Inheritance
		// ------------
		protected bool AppendDefaultChildNodeList(XmlReader reader)
		{
			if (reader.HasAttributes) {
				for (int cnt = reader.AttributeCount, j = 0; j < cnt; j++) {
					reader.MoveToAttribute(j);
					LearnAttribute(reader.Name, reader.Value, null, false, -1);
				}
				reader.MoveToElement();
			}

			if (reader.IsEmptyElement) {
				return true;
			}

			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					// Nested elements are read to their ends by the recursive call, so this
					// EndElement is this element's own.
					return true;
				} else if (reader.NodeType == XmlNodeType.Text ||
					reader.NodeType == XmlNodeType.SignificantWhitespace) {
					nodeValue = reader.Value;
				} else if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader, null, -1, false);
				}
			}
			return true;
		}

		protected void GET_ELEMNTDATA_MACRO_CHILD_NODE<T>(ref T TAGNAME, XmlReader reader) where T : XlsxBase, new()
		{
			// Reads a typed child, stores it in the caller's field through ref and registers it
			// through a wrapper in childNodeList; the _WITH_VALUE form below has the same body.
			TAGNAME = new T();
			TAGNAME.SetParent(this, null);
			TAGNAME.GetElementData(reader);
			AppendDefaultNodeList(reader, TAGNAME, -1, false);
		}

		protected void GET_ELEMNTDATA_MACRO_CHILD_NODE_WITH_VALUE<T>(ref T TAGNAME, XmlReader reader) where T : XlsxBase, new()
		{
			TAGNAME = new T();
			TAGNAME.SetParent(this, null);
			TAGNAME.GetElementData(reader);
			AppendDefaultNodeList(reader, TAGNAME, -1, false);
		}

		protected void GET_ELEMNTDATA_MACRO_CHILD_ARRAY<T>(XmlReader reader) where T : XlsxBase, new()
		{
			// Typed children added here go into mainNodeList, not childNodeList, so they are
			// written where mainNodeList is placed.
			T Ti = new T();
			Ti.SetParent(this, null);
			Ti.GetElementData(reader);
			mainNodeList.Add(Ti);
		}

		protected void GET_ELEMNTDATA_MACRO_CHILD_ARRAY_WITH_VALUE<T>(XmlReader reader) where T : XlsxBase, new()
		{
			T Ti = new T();
			Ti.SetParent(this, null);
			Ti.GetElementData(reader);
			// Takes the value of the node the reader rests on after the child has been read.
			Ti.nodeValue = reader.Value;
			mainNodeList.Add(Ti);
		}

		protected void GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref XlsxBaseAttr ATTRNAME, XmlReader reader)
		{
			// The reader must be on an attribute. The caller keeps a reference to the same object
			// that goes into attributeList, so later changes to its value show up on output.
			ATTRNAME = new XlsxBaseAttr();
			ATTRNAME.value = reader.Value;
			LearnAttribute(reader.Name, reader.Value, ATTRNAME, false, -1);
		}

		protected void DELETE_DEFAULT_NODE_TAG<T>(T TAGNAME, string TAGSTRS) where T : XlsxBase, new()
		{
			if (TAGNAME != null) {
				// Removes the first entry whose name matches, checking the customClass name first,
				// and disposes TAGNAME only when an entry is found.
				int foundIndex = SearchDefaultNodeList(TAGSTRS);
				if (foundIndex >= 0) {
					childNodeList.RemoveAt(foundIndex);
					TAGNAME.Dispose();
					TAGNAME = null;
				}
			}
		}
	}
}
