using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common
{
    /// <summary>
    /// A utility class for cleaning up objects that are to be destroyed.
    ///
    /// To use the class, call MarkToBeDestroyed() on the object you want to destroy. The object
    /// will then be destroyed on the next call to DestroyMarkedObjects(), unless it has been
    /// reclaimed with MarkToBeUsed() before that.
    /// </summary>
    public static class ObjectCleaner
    {
        /// <summary>
        /// Set semantics make marking the same object twice harmless; it is destroyed once.
        /// </summary>
        private static HashSet<Object> _toBeDestroyed = new HashSet<Object>();

        public static void MarkToBeDestroyed(Object obj)
        {
            // Null or already destroyed Unity objects compare equal to null and are ignored.
            if (obj == null) return;
            _toBeDestroyed.Add(obj);
        }

        public static void MarkToBeUsed(Object obj)
        {
            if (obj == null) return;
            _toBeDestroyed.Remove(obj);
        }

        public static void DestroyMarkedObjects()
        {
            // Destroy is deferred by Unity, so iterating and then clearing the set does not modify
            // it mid-loop.
            foreach (var obj in _toBeDestroyed)
            {
                Object.Destroy(obj);
            }

            _toBeDestroyed.Clear();
        }
    }
}
