/*
 * Inserts items into a list already sorted by the comparer, locating each slot by binary search in
 * GetIndexForInsertion. The multi-item overloads insert one by one, so a returned index can shift
 * after later inserts.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls
{
public static class IListExtensions
{
	public static int InsertIntoSortedList<T>(this IList<T> list, T newItem, IComparer<T> comparer)
	{
		int insertIndex = list.GetIndexForInsertion(newItem, comparer);
		list.Insert(insertIndex, newItem);

		return insertIndex;
	}

	public static int[] InsertIntoSortedList<T>(this IList<T> list, IEnumerable<T> newItems, IComparer<T> comparer)
	{
		var indices = new List<int>();

		foreach (var newItem in newItems)
		{
			indices.Add(list.InsertIntoSortedList(newItem, comparer));
		}

		return indices.ToArray();
	}

	public static int[] InsertIntoSortedList<T>(this IList<T> list, IComparer<T> comparer, params T[] newItems)
	{
		return list.InsertIntoSortedList(newItems, comparer);
	}
}

internal static class IListExtensionsInternal
{
	public static int GetIndexForInsertion<T>(this IList<T> list, T newItem, IComparer<T> comparer)
	{
		if (list.Count == 0)
		{
			return 0;
		}

		int min = 0;
		int max = list.Count - 1;
		int mid = 0;

		while (min <= max)
		{
			mid = (min + max) / 2;
			int comparison = comparer.Compare(newItem, list[mid]);

			if (comparison == 0)
			{
				break;
			}
			else if (comparison < 0)
			{
				max = mid - 1;
			}
			else
			{
				min = mid + 1;
			}
		}

		// After the search, mid is the last probed slot: for [1,3,5], inserting 4 ends on 5 and
		// returns 2, inserting 6 returns 3; an equal match is inserted before that item.
		return comparer.Compare(newItem, list[mid]) > 0 ? System.Math.Min(mid + 1, list.Count) : mid;
	}
}
}
