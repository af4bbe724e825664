using System;
using System.Collections.Generic;

namespace Pelberia.Vid.Vmp4Net.Core.Utils
{
    /// <summary>Converts timestamps between time bases.</summary>
    public static class Rescale
    {
        public static long ToMillis(long ts, long timescale) => Scale(ts, 1000, timescale);

        public static long ToMicros(long ts, long timescale) => Scale(ts, 1_000_000, timescale);

        /// <summary>A duration in <paramref name="timescale"/> units as a count of samples at <paramref name="sampleRate"/>.</summary>
        public static long ToDurationWithSampleRate(long duration, long timescale, int sampleRate) => Scale(duration, sampleRate, timescale);

        private static long Scale(long value, long numerator, long denominator)
        {
            if (denominator == 0)
            {
                throw new ArgumentException("Timescale must not be zero", nameof(denominator));
            }

            return (long)((Int128)value * numerator / denominator);
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Merges two sequences that are each in order into one sequence ordered by CompareTo;
        /// on a tie the first sequence's item comes first.
        /// </summary>
        public static IEnumerable<T> Interleave<T>(this IEnumerable<T> first, IEnumerable<T> second) where T : IComparable<T>
        {
            using var a = first.GetEnumerator();
            using var b = second.GetEnumerator();
            var hasA = a.MoveNext();
            var hasB = b.MoveNext();
            while (hasA && hasB)
            {
                if (b.Current.CompareTo(a.Current) < 0)
                {
                    yield return b.Current;
                    hasB = b.MoveNext();
                }
                else
                {
                    yield return a.Current;
                    hasA = a.MoveNext();
                }
            }

            for (; hasA; hasA = a.MoveNext())
            {
                yield return a.Current;
            }

            for (; hasB; hasB = b.MoveNext())
            {
                yield return b.Current;
            }
        }
    }
}
