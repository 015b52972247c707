/*
 * Calls the helpers under CreatorExpress directly: cell-name parsing and naming in XlsxShared, the
 * sheet-name and control-character rules, attribute reading in XlsxBase, and the ordered search
 * and insert of SortArray through a small int subclass.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using JalvoRia.Xlsx;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
	public class FoundationTests
	{
		/// <summary>
		/// Each name parses to zero-based x and y and turns back into itself without '$'. "$B$3"
		/// has both marks, 1|2 = 3, and "AA10" is column 1*26+1 = 27, so x 26.
		/// </summary>
		[Theory]
		[InlineData("A1", 0, 0, 0)]
		[InlineData("$B$3", 1, 2, 3)]
		[InlineData("AA10", 26, 9, 0)]
		[InlineData("XFD1048576", 16383, 1048575, 0)]
		public void A1NamesGoBothWays(string name, int x, int y, int flags)
		{
			int rx = -1, ry = -1, rflg = -1;
			Assert.True(XlsxShared.A1toXY(name, ref rx, ref ry, ref rflg));
			Assert.Equal((x, y, flags), (rx, ry, rflg));
			Assert.Equal(name.Replace("$", ""), new XlsxShared.Cells(x, y).GetName());
		}

		/// <summary>
		/// "" and "1A" have no leading letters, A0 has no row 0, "A1:" has an empty end, and "A1B2"
		/// has text after its row. XFE is 24*676+6*26+5 = 16385, so x 16384 is past MaxColumn.
		/// </summary>
		[Theory]
		[InlineData("")]
		[InlineData("A0")]
		[InlineData("1A")]
		[InlineData("XFE1")]
		[InlineData("A1048577")]
		[InlineData("A1:")]
		[InlineData("A1B2")]
		public void NamesThatAreNoCellAreRefused(string name)
		{
			int sx = 0, sy = 0, ex = 0, ey = 0, sflg = 0, eflg = 0;
			Assert.False(XlsxShared.A1toXYW(name, ref sx, ref sy, ref ex, ref ey, ref sflg, ref eflg));
		}

		[Fact]
		public void RangesGiveBothCornersAndACellGivesItselfTwice()
		{
			int sx = 0, sy = 0, ex = 0, ey = 0, sflg = 0, eflg = 0;
			// Only the end corner has '$' marks, so eflg is 3 and sflg 0; "c7" shows that
			// lower-case columns are accepted.
			Assert.True(XlsxShared.A1toXYW("B2:$D$5", ref sx, ref sy, ref ex, ref ey, ref sflg, ref eflg));
			Assert.Equal((1, 1, 3, 4, 0, 3), (sx, sy, ex, ey, sflg, eflg));
			Assert.True(XlsxShared.A1toXYW("c7", ref sx, ref sy, ref ex, ref ey, ref sflg, ref eflg));
			Assert.Equal((2, 6, 2, 6), (sx, sy, ex, ey));
		}

		/// <summary>
		/// The 31-character name passes and the 32-character one fails.
		/// </summary>
		[Theory]
		[InlineData("Sheet1", 1)]
		[InlineData("", 0)]
		[InlineData("1234567890123456789012345678901", 1)]
		[InlineData("12345678901234567890123456789012", 0)]
		[InlineData("a[b", 0)]
		[InlineData("a]b", 0)]
		[InlineData("a:b", 0)]
		[InlineData("a*b", 0)]
		[InlineData("a?b", 0)]
		[InlineData("a/b", 0)]
		[InlineData("a\\b", 0)]
		public void SheetNamesAreChecked(string name, int result)
		{
			Assert.Equal(result, XlsxShared.CheckSheetName(name));
		}

		[Fact]
		public void ControlCharactersAreEscapedAndTheRestKept()
		{
			Assert.Equal("a_x0001_b\tc\nd_x001F_", XlsxShared.GetControlString("a\u0001b\tc\nd\u001F"));
			Assert.Equal("plain", XlsxShared.GetControlString("plain"));
		}

		[Fact]
		public void AttributesAreReadWithinTheirElementAndRelearned()
		{
			// The reader stands on <b>, and parsing keeps to that element, so the sibling <c/> is
			// not taken as a child. LearnAttribute then replaces the read "0" with "1" rather than
			// adding a second entry.
			XmlReader reader = XmlReader.Create(new StringReader("<a><b fullCalcOnLoad=\"0\"/><c/></a>"));
			reader.MoveToContent();
			reader.Read();
			XlsxBase node = new XlsxBase();
			Assert.True(node.GetElementData(reader));
			Assert.Empty(node.childNodeList);

			node.LearnAttribute("fullCalcOnLoad", "1", null, true);
			Assert.Equal(("fullCalcOnLoad", "1"), (node.attributeList.Single().name, node.attributeList.Single().value));
		}

		private class Numbers : SortArray<int>
		{
			internal override int ChildCompare(int item1, int item2)
			{
				return item1 - item2;
			}
		}

		[Fact]
		public void SortArraySearchesAndInsertsInOrder()
		{
			Numbers numbers = new Numbers();
			List<int> items = new List<int>();
			foreach (int n in new[] { 5, 1, 3, 3, 9 })
			{
				// Duplicates are kept, so both 3s stay.
				numbers.SortedAddChild(n, items);
			}
			Assert.Equal(new[] { 1, 3, 3, 5, 9 }, items);

			// On [1, 3, 3, 5, 9]: FindOnly gives a match's index or a negative value.
			// FindOfStartPos gives the first index not below the key (3 at 1, 4 at 3), or -1 past
			// the end. FindOfNext gives the first index above the key (3 at 3), or -1.
			Assert.Equal(3, numbers.BinarySearch(5, SearchMode.FindOnly, items));
			Assert.True(numbers.BinarySearch(4, SearchMode.FindOnly, items) < 0);
			Assert.Equal(1, numbers.BinarySearch(3, SearchMode.FindOfStartPos, items));
			Assert.Equal(3, numbers.BinarySearch(4, SearchMode.FindOfStartPos, items));
			Assert.Equal(-1, numbers.BinarySearch(10, SearchMode.FindOfStartPos, items));
			Assert.Equal(3, numbers.BinarySearch(3, SearchMode.FindOfNext, items));
			Assert.Equal(-1, numbers.BinarySearch(9, SearchMode.FindOfNext, items));
		}
	}
}
