/*
 * Holds one zip member of the package: its full path and bare name, raw bytes and size, zip header
 * info, the XML wrapper and, for worksheets, an array of search temporary files. Dispose closes
 * the writer when writing directly to a temporary file, then disposes that file and every search
 * stream that was created.
 */
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;

namespace JalvoRia.Xlsx
{
	internal class XmlsEntry : XlsxDisposable
	{
		internal Compression.Libs.zlib.unz_file_info fileInfo = new Compression.Libs.zlib.unz_file_info();
		internal string						fullName;
		internal string						fileName;
		internal byte[]						fileData;
		internal uint						fileDataSize;
		internal string						temporaryPath;
		internal XlsxXml					xlsxXml = new XlsxXml();
		internal TemporaryFile[]			searchStream;
		internal int						writeBlock = (int)WriteMode.Normal;
		internal bool						writeCellUnit = true;
		internal bool						isWritingDirect;
		internal bool						isWritingRow;

		internal bool						refAttrMode = true;

		public XmlsEntry()
		{
			// New entries default to Z_DEFLATED, which SaveXmlx passes on as the compression
			// method.
			fileInfo.compression_method = (uint)Compression.Libs.zlib.zlib_h.Z_DEFLATED;
		}
		protected override void Dispose( bool disposing )
		{
			if( !disposed ){
				if( disposing ){
					if( xlsxXml != null && xlsxXml.temporaryFile != null ){
						if( isWritingDirect ){
							xlsxXml.writer.Close();
							xlsxXml.writer = null;
						}
						xlsxXml.temporaryFile.Dispose();
					}
					if( searchStream != null && searchStream.Length > 0 ){
						foreach( TemporaryFile cell in searchStream ){
							if( cell != null ){
								cell.Dispose();
							}
						}
					}
				}
				disposed = true;
			}
		}
	}
}
