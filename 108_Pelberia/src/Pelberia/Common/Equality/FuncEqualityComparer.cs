/*
 * Turns two delegates into an IEqualityComparer<T>: Equals and GetHashCode forward straight to
 * them, and both are required at construction. The delegates must agree with each other, since
 * hashed collections only call the equality delegate for items whose hash values match.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Common.Equality
{
    /// <summary>
    /// Defines a method to support the comparison of objects for equality using selected properties
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FuncEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _callback;

        private readonly Func<T, int> _hashCodeCallback;

        public FuncEqualityComparer(Func<T, T, bool> callback, Func<T, int> hashCodeCallback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            if (hashCodeCallback == null) throw new ArgumentNullException(nameof(hashCodeCallback));

            _callback = callback;
            _hashCodeCallback = hashCodeCallback;
        }

        public bool Equals(T x, T y)
        {
            // Null arguments reach the delegate unchanged.
            return _callback(x, y);
        }

        public int GetHashCode(T obj)
        {
            return _hashCodeCallback(obj);
        }
    }
}
