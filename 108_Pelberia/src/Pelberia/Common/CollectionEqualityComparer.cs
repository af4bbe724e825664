/*
 * Compares two sequences without regard to order. It enumerates each sequence once into a count
 * and a hash set built with the item comparer, checks the counts, and then compares the sets.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Common
{
    /// <summary>
    /// Order-insensitive comparison: counts must match, and x and y must hold the same distinct
    /// items. Duplicates aren't counted per item, so [1, 1, 2] equals [1, 2, 2].
    /// </summary>
    public sealed class CollectionEqualityComparer<T> : IEqualityComparer<IEnumerable<T>>
    {
        private readonly IEqualityComparer<T> _itemComparer;

        public CollectionEqualityComparer()
        {
            _itemComparer = EqualityComparer<T>.Default;
        }

        public CollectionEqualityComparer(IEqualityComparer<T> itemComparer)
        {
            _itemComparer = itemComparer ?? EqualityComparer<T>.Default;
        }

        public bool Equals(IEnumerable<T> x, IEnumerable<T> y)
        {
            if (x == null)
                return y == null;
            if (y == null)
                return false;

            var xCount = 0;
            var yCount = 0;
            var xHashSet = new HashSet<T>(_itemComparer);
            var yHashSet = new HashSet<T>(_itemComparer);

            foreach (var item in x)
            {
                ++xCount;
                xHashSet.Add(item);
            }

            foreach (var item in y)
            {
                ++yCount;
                yHashSet.Add(item);
            }

            // The counts must match first, so [1, 2] and [1, 2, 2] differ even though they hold
            // the same distinct items.
            if (xCount != yCount)
                return false;

            // Two empty sequences are equal without consulting the sets.
            if (xCount == 0)
                return true;

            return xHashSet.SetEquals(yHashSet);
        }

        /// <summary>
        /// Hashes by element count alone. This stays consistent with Equals because equal sequences
        /// always have equal counts. It enumerates obj one more time.
        /// </summary>
        public int GetHashCode(IEnumerable<T> obj)
        {
            if (obj == null)
                return 0;
            return obj.Count();
        }
    }
}
