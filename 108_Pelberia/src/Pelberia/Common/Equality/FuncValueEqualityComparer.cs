/*
 * Treats two T values as equal when a projection of each is equal, comparing the projections with
 * object.Equals and hashing the projection.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Common.Equality
{
    public sealed class FuncValueEqualityComparer<T, TP> : IEqualityComparer<T>
    {
        private Func<T, TP> _callback;

        public FuncValueEqualityComparer(Func<T, TP> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            _callback = callback;
        }

        public bool Equals(T x, T y)
        {
            // Through the static object.Equals, two null projections are equal and a single null
            // projection is unequal, matching the hash of 0 for null below.
            return Equals(_callback(x), _callback(y));
        }

        public int GetHashCode(T obj)
        {
            var value = _callback(obj);

            if (value == null) return 0;

            return value.GetHashCode();
        }
    }
}
