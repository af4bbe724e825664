/*
 * Computes a new immutable set with items removed or added, and returns alongside it only those
 * items whose membership actually changed. Both methods reassign a local copy through successive
 * immutable operations, so the set passed in is left as it was.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Services.ObjectMarking
{
    /// <summary>
    /// A static helper class that wraps managing any marked objects 
    /// </summary>
    public static class ObjectMarker
    {
        public static (ImmutableHashSet<T> Items, IReadOnlyCollection<T> AffectedItems) Remove<T>(ImmutableHashSet<T> currentItems, T[] itemsToRemove)
        {
            var items = currentItems;
            var affectedItems = new List<T>();

            // The lambda reads the local `items`, which the loop reassigns, and Where is lazy, so
            // each check sees removals already made: a duplicate is removed and reported once.
            // Example: current {a, b}, remove [a, a, c] gives {b}, affected [a].
            var
                itemsToRemoveCurrentOnly = itemsToRemove
                .Where(x => items.Contains(x));

            foreach (var item in itemsToRemoveCurrentOnly)
            {
                items = items.Remove(item);
                affectedItems.Add(item);
            }

            return (items, affectedItems);
        }

        public static (ImmutableHashSet<T> Items, IReadOnlyCollection<T> AffectedItems) Add<T>(ImmutableHashSet<T> currentItems, T[] itemsToAdd)
        {
            var items = currentItems;
            var affectedItems = new List<T>();

            // As in Remove, each check sees the set as updated so far, so duplicates in itemsToAdd
            // are added and reported once; items already present are skipped.
            var itemsToAddNew = itemsToAdd
                .Where(x => !items.Contains(x));

            foreach (var item in itemsToAddNew)
            {
                items = items.Add(item);
                affectedItems.Add(item);
            }

            return (items, affectedItems);
        }
    }
}
