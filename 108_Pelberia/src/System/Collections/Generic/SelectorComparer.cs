/*
 * Builds comparers that order items by keys taken with selector delegates, one to four keys deep.
 * Each derived class calls the base Compare first and consults its own selector only when every
 * earlier key ties, so the keys act like a multi-column sort. Only the single-key class can
 * invert; the derived constructors pass false, so their keys always sort ascending.
 */
namespace System.Collections.Generic
{
    public class SelectorComparer<T, TKey> : IComparer<T> where TKey : IComparable<TKey>
    {
        private readonly Func<T, TKey> _selector;

        /// <summary>
        /// When true, swaps the operands so the first key sorts descending.
        /// </summary>
        private readonly bool _invert;

        public SelectorComparer(Func<T, TKey> selector, bool invert = false)
        {
            CommonContract.RequiresArgumentNotNull(selector != null, nameof(selector));

            _selector = selector;
            _invert = invert;
        }

        public virtual int Compare(T x, T y)
        {
            var key1 = _selector(x);
            var key2 = _selector(y);

            // Example: keys 3 and 5 give a negative result normally and a positive one when
            // inverted, so 5 sorts before 3.
            if (_invert)
                return key2.CompareTo(key1);
            else
                return key1.CompareTo(key2);
        }
    }

    public class SelectorComparer<T, TKey1, TKey2> : SelectorComparer<T, TKey1>
        where TKey1 : IComparable<TKey1>
        where TKey2 : IComparable<TKey2>
    {
        private readonly Func<T, TKey2> _selector2;

        public SelectorComparer(Func<T, TKey1> selector1, Func<T, TKey2> selector2) 
            : base(selector1, false)
        {
            // A null second selector throws ArgumentNullException at construction rather than at
            // the first comparison.
            _selector2 = selector2 ?? throw new ArgumentNullException(nameof(selector2));
        }

        /// <summary>
        /// Example with name then age: ("Ann", 30) against ("Ann", 25) ties on name, so age decides
        /// and the result is positive.
        /// </summary>
        public override int Compare(T x, T y)
        {
            var result = base.Compare(x, y);

            if (result == 0)
            {
                result = _selector2(x).CompareTo(_selector2(y));
            }

            return result;
        }
    }

    public class SelectorComparer<T, TKey1, TKey2, TKey3> : SelectorComparer<T, TKey1, TKey2>
        where TKey1 : IComparable<TKey1>
        where TKey2 : IComparable<TKey2>
        where TKey3 : IComparable<TKey3>
    {
        private readonly Func<T, TKey3> _selector3;

        public SelectorComparer(Func<T, TKey1> selector1, Func<T, TKey2> selector2, Func<T, TKey3> selector3) 
            : base(selector1, selector2)
        {
            _selector3 = selector3 ?? throw new ArgumentNullException(nameof(selector3));
        }

        public override int Compare(T x, T y)
        {
            var result = base.Compare(x, y);

            if (result == 0)
            {
                result = _selector3(x).CompareTo(_selector3(y));
            }

            return result;
        }
    }

    /// <summary>
    /// Sealed four-key end of the chain; a tie on all four keys returns zero.
    /// </summary>
    public sealed class SelectorComparer<T, TKey1, TKey2, TKey3, TKey4> : SelectorComparer<T, TKey1, TKey2, TKey3>
            where TKey1 : IComparable<TKey1>
            where TKey2 : IComparable<TKey2>
            where TKey3 : IComparable<TKey3>
            where TKey4 : IComparable<TKey4>
    {
        private readonly Func<T, TKey4> _selector4;

        public SelectorComparer(Func<T, TKey1> selector1, Func<T, TKey2> selector2, Func<T, TKey3> selector3, Func<T, TKey4> selector4) 
            : base(selector1, selector2, selector3)
        {
            _selector4 = selector4 ?? throw new ArgumentNullException(nameof(selector4));
        }

        public override int Compare(T x, T y)
        {
            var result = base.Compare(x, y);

            if (result == 0)
            {
                result = _selector4(x).CompareTo(_selector4(y));
            }

            return result;
        }
    }
}
