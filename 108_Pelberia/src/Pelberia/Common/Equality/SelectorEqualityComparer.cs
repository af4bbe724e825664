/*
 * Compares T values by a selected key whose type implements IEquatable<TValue>, and hashes that
 * same key so that equal keys give equal hash codes.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Common.Equality
{
    /// <summary>
    /// Defines a method to support the comparison of objects for equality using selected properties
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class SelectorEqualityComparer<T, TValue> : IEqualityComparer<T> where TValue : IEquatable<TValue>
    {
        private readonly Func<T, TValue> _selector;

        public SelectorEqualityComparer(Func<T, TValue> selector)
        {
            CommonContract.RequiresArgumentNotNull(selector != null, nameof(selector));

            _selector = selector;
        }

        public bool Equals(T x, T y)
        {
            var xvalue = _selector(x);
            var yvalue = _selector(y);

            // A null key equals only another null key. When x's key is non-null its Equals
            // decides; when only y's key is non-null it is compared against null; two nulls count
            // as equal.
            if (xvalue != null)
            {
                return xvalue.Equals(yvalue);
            }
            else if (yvalue != null)
            {
                return yvalue.Equals(xvalue);
            }

            return true;
        }

        public int GetHashCode(T obj)
        {
            var value = _selector(obj);

            if (value == null) return 0;

            return value.GetHashCode();
        }
    }
}
