/*
 * Compares two dictionaries by checking that they hold the same number of entries and that every
 * key of x exists in y with a value the values comparer deems equal.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Common
{
    public sealed class DictionaryEqualityComparer<TKey, TValue> : IEqualityComparer<IDictionary<TKey, TValue>>
    {
        private readonly IEqualityComparer<TValue> _valuesComparer;

        public DictionaryEqualityComparer()
            : this(null)
        {
        }

        public DictionaryEqualityComparer(IEqualityComparer<TValue> valuesComparer)
        {
            _valuesComparer = valuesComparer ?? EqualityComparer<TValue>.Default;
        }

        public bool Equals(IDictionary<TKey, TValue> x, IDictionary<TKey, TValue> y)
        {
            // Unlike the collection comparer, this comparer throws on null arguments instead of
            // comparing them.
            if (x == null)
                throw new ArgumentNullException("x");
            if (y == null)
                throw new ArgumentNullException("y");

            if (x.Count != y.Count)
                return false;

            foreach (var pair in x)
            {
                TValue valueY;

                if (!y.TryGetValue(pair.Key, out valueY))
                {
                    return false;
                }

                if (!_valuesComparer.Equals(pair.Value, valueY))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Hashing by Count puts equal dictionaries in the same bucket, because Equals requires
        /// matching counts.
        /// </summary>
        public int GetHashCode(IDictionary<TKey, TValue> obj)
        {
            return obj.Count;
        }
    }
}
