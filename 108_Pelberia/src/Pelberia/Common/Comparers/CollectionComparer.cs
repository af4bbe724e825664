/*
 * Orders two sequences lexicographically. Items are compared pairwise in step, the first unequal
 * pair decides, and when one sequence is a prefix of the other the shorter sorts first. Each item
 * comparison goes through a caller-supplied comparer or delegate. With the parameterless
 * constructor it goes through T's own IComparable<T>, which that constructor checks up front, so a
 * type lacking it fails at construction rather than on the first comparison.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pelberia.Common.Comparers
{
    public sealed class CollectionComparer<T> : IComparer<IEnumerable<T>>
    {
        /// <summary>
        /// Null only when the parameterless constructor was used, which makes the item Compare fall
        /// back to IComparable&lt;T&gt;.
        /// </summary>
        private readonly Func<T, T, Int32> _itemComparer;

        public CollectionComparer()
        {
            if (!typeof(IComparable<T>).GetTypeInfo().IsAssignableFrom(typeof(T).GetTypeInfo()))
            {
                throw new InvalidOperationException("Type " + typeof(T).Name + " does not implement IComparable<" + typeof(T).Name + ">.");
            }
        }

        public CollectionComparer(IComparer<T> itemComparer)
        {
            CommonContract.RequiresArgumentNotNull(itemComparer != null, nameof(itemComparer));

            _itemComparer = itemComparer.Compare;
        }

        public CollectionComparer(Func<T, T, int> itemComparer)
        {
            CommonContract.RequiresArgumentNotNull(itemComparer != null, nameof(itemComparer));

            _itemComparer = itemComparer;
        }

        private Int32 Compare(T a, T b)
        {
            if (_itemComparer != null)
            {
                return _itemComparer(a, b);
            }
            else
            {
                // A null a sorts before any non-null b and equals a null b.
                if (a == null)
                {
                    return b == null ? 0 : -1;
                }

                var comparable = a as IComparable<T>;

                if (comparable != null)
                {
                    return comparable.CompareTo(b);
                }

                throw new ArgumentException(String.Format("{0} does not implement IComparable<{1}>", a, typeof(T).Name), nameof(a));
            }
        }

        /// <summary>
        /// For example, [1,2] against [1,2,3]: both pairs match and the first sequence ends while
        /// enum2 still yields 3, so the result is -1. For [1,3] against [1,2,9], 3 against 2
        /// returns the positive item result at once. Both enumerators are disposed on every return
        /// path.
        /// </summary>
        public int Compare(IEnumerable<T> collection1, IEnumerable<T> collection2)
        {
            using (var enum1 = collection1.GetEnumerator())
            using (var enum2 = collection2.GetEnumerator())
            {
                while (enum1.MoveNext())
                {
                    if (!enum2.MoveNext()) return 1;

                    int comp = Compare(enum1.Current, enum2.Current);
                    if (comp != 0) return comp;
                }

                if (enum2.MoveNext()) return -1;

                return 0;
            }
        }
    }
}
