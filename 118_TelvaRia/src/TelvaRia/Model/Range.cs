using System;

namespace TelvaRia.Model
{
    /// <summary>
    ///     Represents a range of the numeric values. Note that no values in <see cref="Min" /> and <see cref="Max" /> property
    ///     means a range with inclusive bounds, and no any specific values should be inside this range.
    ///     So, the normal usage is when at least one (in the best case - both) from the Min/Max values are not null.
    /// </summary>
    public struct Range<T> where T : struct
    {
        public Range(T? min, T? max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Min range value, null is none
        /// </summary>
        public T? Min { get; }

        /// <summary>
        /// Max range value, null is none
        /// </summary>
        public T? Max { get; }
    }
}
