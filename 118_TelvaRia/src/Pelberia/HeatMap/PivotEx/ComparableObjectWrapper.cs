using System;

namespace Pelberia.HeatMap.PivotEx
{
    /// <summary>
    /// A pivot value (a range, a time span, a plain value) that sorts and matches by the object it
    /// wraps; comparing with another wrapper compares the two wrapped objects.
    /// </summary>
    public class ComparableObjectWrapper : IComparable
    {
        public ComparableObjectWrapper(object originalObject)
        {
            OriginalObject = originalObject;
        }

        public object OriginalObject { get; }

        public int CompareTo(object? obj)
        {
            var other = Unwrap(obj);

            if (Equals(OriginalObject, other))
            {
                return 0;
            }

            if (OriginalObject is IComparable comparable && (other is null || other.GetType() == OriginalObject.GetType()))
            {
                return comparable.CompareTo(other);
            }

            // Values of different kinds fall back to their text, so the order is still stable.
            return string.CompareOrdinal(OriginalObject?.ToString(), other?.ToString());
        }

        public override bool Equals(object? obj) => Equals(OriginalObject, Unwrap(obj));

        public override int GetHashCode() => OriginalObject?.GetHashCode() ?? 0;

        public override string ToString() => OriginalObject?.ToString() ?? string.Empty;

        private static object? Unwrap(object? value) => value is ComparableObjectWrapper wrapper ? wrapper.OriginalObject : value;
    }
}
