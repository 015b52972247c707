using System;
using System.Collections.Generic;

namespace JalvoRia.Xlsx
{
	/// <summary>
	/// Keyed lists kept in the order of ChildCompare, so that they can be searched by halves. The
	/// list is handed in by the caller; subclasses pick their own list when none is given.
	/// </summary>
	internal class SortArray<T> : XlsxDisposable
	{
		public SortArray()
		{
		}

		/// <summary>
		/// Inserts child at insertPosition, or appends it when the position is negative or past the
		/// end. Returns the index it took.
		/// </summary>
		internal virtual int AddChild(T child, int insertPosition, IList<T> items)
		{
			if (insertPosition < 0 || insertPosition >= items.Count) {
				items.Add(child);
				return items.Count - 1;
			}
			items.Insert(insertPosition, child);
			return insertPosition;
		}

		/// <summary>
		/// Inserts child after every item that is not above it, so equal keys keep the order in
		/// which they were added. Returns the index it took.
		/// </summary>
		internal virtual int SortedAddChild(T child, IList<T> items = null)
		{
			int index = BinarySearch(child, SearchMode.FindOfNext, items);
			if (index < 0) {
				items.Add(child);
				return items.Count - 1;
			}
			items.Insert(index, child);
			return index;
		}

		internal virtual int ChildCompare(T item1, T item2)
		{
			return 0;
		}

		/// <summary>
		/// FindOnly gives the index of an item equal to child, or a negative number. FindOfStartPos
		/// gives the first item not below child and FindOfNext the first item above it; both give
		/// -1 when there is none.
		/// </summary>
		internal int BinarySearch(T child, SearchMode searchMode, IList<T> items)
		{
			int low = 0;
			int high = items.Count - 1;
			while (low <= high) {
				int mid = low + (high - low) / 2;
				int cmp = ChildCompare(items[mid], child);
				if (searchMode == SearchMode.FindOnly) {
					if (cmp == 0) {
						return mid;
					}
					if (cmp < 0) {
						low = mid + 1;
					} else {
						high = mid - 1;
					}
				} else if (searchMode == SearchMode.FindOfStartPos) {
					if (cmp < 0) {
						low = mid + 1;
					} else {
						high = mid - 1;
					}
				} else {
					if (cmp <= 0) {
						low = mid + 1;
					} else {
						high = mid - 1;
					}
				}
			}
			if (searchMode == SearchMode.FindOnly || low >= items.Count) {
				return -1;
			}
			return low;
		}
	}
}
