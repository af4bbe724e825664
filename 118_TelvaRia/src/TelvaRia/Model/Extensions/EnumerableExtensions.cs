/*
 * Sequence helpers for per-item actions with separators and for joining strings.
 */
using System;
using System.Collections.Generic;

namespace TelvaRia.Model.Extensions;

public static class EnumerableExtensions
{
  public static void DoNowWithSeparatorAction<T>(this IEnumerable<T> source, Action<T> action, Action<T> separatorAction)
  {
    using var sequence = source.GetEnumerator();
    var isFirst = true;
    while (sequence.MoveNext())
    {
      // The separator runs before every item but the first and receives that item, so A, B, C runs
      // A, sep(B), B, sep(C), C.
      if (!isFirst)
      {
        separatorAction(sequence.Current);
      }

      action(sequence.Current);
      isFirst = false;
    }
  }

  public static string ToString(this IEnumerable<string> collection, string separator) => string.Join(separator, collection);
}
