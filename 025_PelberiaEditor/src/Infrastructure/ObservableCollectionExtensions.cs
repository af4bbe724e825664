using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Pelberia.Editor.Infrastructure
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Reorders the items in an <see cref="ObservableCollection{T}"/>.
        /// </summary>
        /// <param name="items">The current items.</param>
        /// <param name="fromIndexes">The indexes of object's location to move.</param>
        /// <param name="toIndex">The index of a destination to move objects to.</param>
        public static void Move<T>(this ObservableCollection<T> items, int[] fromIndexes, int toIndex)
        {
            if (fromIndexes == null)
            {
                throw new ArgumentNullException(nameof(fromIndexes));
            }

            if (fromIndexes.Any(x => x >= items.Count))
            {
                throw new ArgumentException("Invalid values in fromIndexes");
            }

            // toIndex may equal Count, which means append at the end.
            if (items.Count < toIndex)
            {
                throw new ArgumentException("Invalid value of toIndex");
            }

            // We will be removing items before the point where we are going to insert them.
            // This means that actual index of the target is offset by the number of items we remove.
            int insertIndex = toIndex;
            // Example: [A,B,C,D,E], fromIndexes {0,1}, toIndex 4. Two indexes lie below 4, so
            // insertIndex is 2. After removal the list is [C,D,E], and inserting gives
            // [C,D,A,B,E].
            insertIndex -= fromIndexes.Count(r => r < insertIndex);

            // Index can't be negative.
            insertIndex = Math.Max(0, insertIndex);
            // Items are captured before anything is removed so that every index still refers to
            // its original position.
            var itemsToRemove = new List<T>();
            foreach (int index in fromIndexes)
            {
                itemsToRemove.Add(items[index]);
            }

            foreach (int index in fromIndexes.OrderByDescending(x => x))
            {
                items.RemoveAt(index);
            }

            // if we remove more items than there is before our new item's location
            // then we will get out of bounds, this just fixes it.
            insertIndex = Math.Min(insertIndex, items.Count);
            // Moved items land in the order given by fromIndexes, not in their original list
            // order.
            itemsToRemove.ForEach(r => items.Insert(insertIndex++, r));
        }
    }
}
