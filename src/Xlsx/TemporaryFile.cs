using System;
using System.IO;

namespace JalvoRia.Xlsx
{
	/// <summary>
	/// A file in the given folder, or in the system's temporary folder when none is given. It is
	/// made by Create and deleted by Dispose.
	/// </summary>
	internal class TemporaryFile : IDisposable
	{
		private string fileName;
		private FileStream stream;
		private bool disposed = false;

		public TemporaryFile(string temporaryPath)
		{
			string folder = string.IsNullOrEmpty(temporaryPath) ? Path.GetTempPath() : temporaryPath;
			this.fileName = Path.Combine(folder, "xlsx" + Guid.NewGuid().ToString("N") + ".tmp");
		}

		/// <summary>
		/// Opens the file for writing, emptied, or kept and written at its end with append.
		/// </summary>
		internal void Create(bool append)
		{
			Close();
			this.stream = new FileStream(this.fileName, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
		}

		internal void Close()
		{
			if (this.stream != null) {
				this.stream.Dispose();
				this.stream = null;
			}
		}

		internal string GetFileName()
		{
			return this.fileName;
		}

		public void Dispose()
		{
			if (!this.disposed) {
				Close();
				try {
					File.Delete(this.fileName);
				} catch (IOException) {
				} catch (UnauthorizedAccessException) {
				}
				this.disposed = true;
			}
		}
	}
}
