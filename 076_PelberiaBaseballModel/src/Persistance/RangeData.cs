/*
 * Stores an optional minimum and maximum of a value type, with value equality over both bounds.
 * Unlike Range, it neither orders its bounds nor raises notifications.
 */
namespace Pelberia.Baseball.Model.Persistance
{
    using System;

    public class RangeData<T> : IEquatable<RangeData<T>> where T : struct, IComparable<T>, IEquatable<T>
    {
        public RangeData()
        {
        }

        public RangeData(T? min, T? max)
        {
            Min = min;
            Max = max;
        }

        public T? Min { get; set; }

        public T? Max { get; set; }

        public bool Equals(RangeData<T> other)
        {
            if (other is null)
            {
                return false;
            }

            // Static Equals on the nullable bounds treats two nulls as equal and null against a
            // value as different.
            return Equals(Min, other.Min) && Equals(Max, other.Max);
        }

        public override bool Equals(object obj)
            => Equals(obj as RangeData<T>);

        public override int GetHashCode()
            => (Min.GetValueOrDefault().GetHashCode() * 397) ^ Max.GetValueOrDefault().GetHashCode();

        /// <summary>
        /// A missing bound prints as empty, so Min null and Max 5 gives "-5".
        /// </summary>
        public override string ToString()
            => $"{Min}-{Max}";
    }
}
