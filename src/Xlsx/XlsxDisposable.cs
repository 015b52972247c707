using System;

namespace JalvoRia.Xlsx
{
	/// <summary>
	/// The Dispose pattern shared by the package classes. A subclass releases what it holds in
	/// Dispose(bool) and either sets disposed itself or hands on to this base.
	/// </summary>
	internal class XlsxDisposable : IDisposable
	{
		protected bool disposed = false;

		public XlsxDisposable()
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			disposed = true;
		}
	}
}
