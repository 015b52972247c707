using JalvoRia.Xlsx;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
	public class A1NameTests
	{
		[Fact]
		public void Placeholder()
		{
			Assert.Equal("A1", new XlsxShared.Cells(0, 0).GetName());
		}
	}
}
