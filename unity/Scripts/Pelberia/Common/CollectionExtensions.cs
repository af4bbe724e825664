using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Common
{
    /// <summary>The app's list helpers: emptiness checks, a list used as a stack, and lists written out for the log.</summary>
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        public static bool HasContent<T>(this ICollection<T> collection)
        {
            return !collection.IsNullOrEmpty();
        }

        /// <summary>Removes the last item and returns it.</summary>
        public static T Pop<T>(this List<T> list)
        {
            if (list.Count == 0) throw new InvalidOperationException("Pop on an empty list");
            T last = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return last;
        }

        /// <summary>The items in brackets, for example "[a, b, c]"; "null" for no list.</summary>
        public static string ToStringList<T>(this IEnumerable<T> items)
        {
            return items == null ? "null" : "[" + items.ToStringFull() + "]";
        }

        /// <summary>Every item, comma separated; "null" for no list.</summary>
        public static string ToStringFull<T>(this IEnumerable<T> items)
        {
            return items == null ? "null" : string.Join(", ", items.Select(item => item?.ToString() ?? "null"));
        }

        /// <summary>The first item the predicate accepts, with whether there was one.</summary>
        public static bool TryFirstOrDefault<T>(this IEnumerable<T> items, Func<T, bool> predicate, out T item)
        {
            foreach (T candidate in items)
            {
                if (predicate(candidate))
                {
                    item = candidate;
                    return true;
                }
            }
            item = default;
            return false;
        }
    }
}
