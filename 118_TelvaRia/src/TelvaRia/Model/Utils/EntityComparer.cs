/*
 * Orders items by a key taken from one delegate, with an optional second key used only when the
 * first keys tie, and each key can be ascending or descending. Compare swaps the arguments for
 * descending order. CompareWithAlternative then reverses the tie-break again when its flag differs
 * from the primary one, so AlternativeDescending describes the final order rather than one
 * relative to Descending. The static class builds single-key comparers for EnumEntity by value,
 * name or order number.
 */
using System;
using System.Collections.Generic;

using TelvaRia.Model.DataFilters;

namespace TelvaRia.Model.Utils
{
    public class EntityComparer<T> : IComparer<T>
    {
        public EntityComparer(Func<T, IComparable> comparableGetter, bool descending = false) : this(comparableGetter,
            null, descending)
        {

        }

        public EntityComparer(Func<T, IComparable> comparableGetter, Func<T, IComparable> alternativeComparableGetter,
            bool descending = false, bool alternativeDescending = false)
        {
            ComparableGetter = comparableGetter;
            AlternativeComparableGetter = alternativeComparableGetter;
            Descending = descending;
            AlternativeDescending = alternativeDescending;
        }

        public Func<T, IComparable> ComparableGetter { get; }

        public Func<T, IComparable> AlternativeComparableGetter { get; }

        public bool Descending { get; }

        public bool AlternativeDescending { get; }

        public int Compare(T item1, T item2)
        {
            return Descending
                ? CompareWithAlternative(item2, item1)
                : CompareWithAlternative(item1, item2);
        }

        private int CompareWithAlternative(T item1, T item2)
        {
            // A null key on the left-hand item throws NullReferenceException.
            int comparsion = ComparableGetter(item1).CompareTo(ComparableGetter(item2));

            // Returning here without a second key means tied items compare as equal.
            if (comparsion != 0 || AlternativeComparableGetter == null)
            {
                return comparsion;
            }

            // With Descending true and AlternativeDescending false, Compare passes (b, a), the
            // flags differ, so this compares the key of a with the key of b, giving an ascending
            // tie-break.
            return (AlternativeDescending != Descending)
                ? AlternativeComparableGetter(item2).CompareTo(AlternativeComparableGetter(item1))
                : AlternativeComparableGetter(item1).CompareTo(AlternativeComparableGetter(item2));
        }
    }

    public static class EntityComparer
    {
        /// <summary>
        /// Each factory passes no second key, so ties stay equal.
        /// </summary>
        public static EntityComparer<EnumEntity<TEnum>> NewComparerForEnumEntityByValue<TEnum>(bool descending = false)
            where TEnum : Enum
        {
            return new EntityComparer<EnumEntity<TEnum>>(enumEntity => enumEntity.Value, descending);
        }

        public static EntityComparer<EnumEntity<TEnum>> NewComparerForEnumEntityByName<TEnum>(bool descending = false)
            where TEnum : Enum
        {
            return new EntityComparer<EnumEntity<TEnum>>(enumEntity => enumEntity.Name, descending);
        }

        public static EntityComparer<EnumEntity<TEnum>> NewComparerForEnumEntityByOrder<TEnum>(bool descending = false)
            where TEnum : Enum
        {
            return new EntityComparer<EnumEntity<TEnum>>(enumEntity => enumEntity.OrderNo, descending);
        }
    }
}
