/*
 * Extension methods that sort an IList<T> in place with recursive quicksort. The list can be
 * ordered by the items' own IComparable, by a selected key, or by a given comparer. The first
 * three overloads wrap their ordering in an IComparer and sort the whole list, indexes 0 to Count
 * - 1. Partition and Swap do the element moves. Equal items may change their relative order.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Infrastructure;

public static class QuickSortExtensions
{
  public static void QuickSortInPlace<T>(this IList<T> a) where T : IComparable
  {
    QuickSortInPlace(a, new DefaultComparer<T>());
  }

  public static void QuickSortInPlace<T, K>(this IList<T> a, Func<T, K> keySelector) where K : IComparable
  {
    QuickSortInPlace(a, new KeyComparer<T, K>(keySelector));
  }

  public static void QuickSortInPlace<T>(this IList<T> a, IComparer<T> comparer)
  {
    QuickSortInPlace(a, 0, a.Count - 1, comparer);
  }

  public static void QuickSortInPlace<T>(IList<T> a, int first, int last, IComparer<T> comparer)
  {
    // Ranges with fewer than two items are left alone; for an empty list last is -1, so the
    // difference is -1 and nothing happens.
    if (((last - first) as int?) >= 1)
    {
      var pivot = Partition(a, first, last, comparer);

      QuickSortInPlace(a, first, pivot - 1, comparer);
      QuickSortInPlace(a, pivot + 1, last, comparer);
    }
  }

  /// <summary>
  /// Uses the last item as the pivot and moves every smaller item to the front, then puts the pivot
  /// after them; e.g. [3,1,2] becomes [1,3,2] and then [1,2,3], returning 1.
  /// </summary>
  public static int Partition<T>(IList<T> a, int first, int last, IComparer<T> comparer)
  {
    // Pivot puts at the high end
    T pivot = a[last];

    int mid = first;
    for (int index = first; index < last; ++index)
    {
      // If the item is smaller than the pivot shift it to the mid
      if (comparer.Compare(a[index], pivot) < 0)
      {
        Swap(a, mid, index);
        ++mid;
      }
    }

    // Items at mid and beyond are not smaller than the pivot, so swapping puts the pivot at its
    // final sorted index.
    Swap(a, mid, last);

    return mid;
  }

  public static void Swap<T>(IList<T> a, int indexA, int indexB)
  {
    if (indexA == indexB)
      return;

    var tmp = a[indexA];
    a[indexA] = a[indexB];
    a[indexB] = tmp;
  }

  class DefaultComparer<T> : IComparer<T> where T : IComparable
  {
    public int Compare(T x, T y)
    {
      return x.CompareTo(y);
    }
  }


  class KeyComparer<T, K> : IComparer<T> where K : IComparable
  {
    Func<T, K> _keySelector;

    public KeyComparer(Func<T, K> keySelector)
    {
      _keySelector = keySelector ?? throw new ArgumentNullException(nameof (keySelector));
    }

    public int Compare(T x, T y)
    {
      return _keySelector(x).CompareTo(_keySelector(y));
    }
  }
}
