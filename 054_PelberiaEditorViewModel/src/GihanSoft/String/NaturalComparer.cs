namespace GihanSoft.String;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;

/// <summary>
/// Comparer to compare strings in "human" order.
/// </summary>
internal class NaturalComparer : IComparer<string>, IComparer<ReadOnlyMemory<char>>
{
    /// <summary>
    /// Comparison used only for single differing non-digit characters; digit runs are always
    /// compared by numeric value.
    /// </summary>
    private readonly StringComparison stringComparison;

    public NaturalComparer(StringComparison stringComparison = StringComparison.Ordinal) => this.stringComparison = stringComparison;

    /// <inheritdoc />
    public int Compare(string x, string y)
    {
        if (object.ReferenceEquals(x, y))
        {
            return 0;
        }

        if (x == null)
        {
            return -1;
        }

        if (y == null)
        {
            return 1;
        }

        return Compare(x.AsSpan(), y.AsSpan(), this.stringComparison);
    }

    /// <inheritdoc cref="NaturalComparer.Compare(ReadOnlySpan{char}, ReadOnlySpan{char}, StringComparison)" path="//summary" />
    public int Compare(ReadOnlySpan<char> x, ReadOnlySpan<char> y) => Compare(x, y, this.stringComparison);

    /// <inheritdoc />
    public int Compare(ReadOnlyMemory<char> x, ReadOnlyMemory<char> y) => Compare(x.Span, y.Span, this.stringComparison);

    /// <summary>
    /// Compares two spans lexicographically but combines adjacent digits into numbers.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="stringComparison">The string comparison.</param>
    /// <returns>an signed integer indicating x is less then y, or x is greater then y, or x equals y.</returns>
    public static int Compare(ReadOnlySpan<char> x, ReadOnlySpan<char> y, StringComparison stringComparison)
    {
        var minLen = Math.Min(x.Length, y.Length);
        for (int i = 0; i < minLen; i++)
        {
            var xc = x[i];
            var yc = y[i];

            // Both sides start a digit run here, so the whole runs are parsed and compared as
            // numbers, e.g. "file9" sorts before "file10" because 9 < 10.
            if (char.IsDigit(xc) && char.IsDigit(yc))
            {
                var xNum = GetNumber(x.Slice(i), out var xNumber);
                var yNum = GetNumber(y.Slice(i), out var yNumber);

                // A run too long for ulong parses as BigInteger, and a ulong cannot be compared to
                // a BigInteger through IComparable, so both must share one type first.
                UnifyTypes(ref xNumber, ref yNumber);

                var number = xNumber.CompareTo(yNumber);
                if (number != 0)
                {
                    return number;
                }

                // due to i will be incremented after loop, we have to put -1 here to have 0 after increment
                i = -1;
                // Comparison continues on the text after the two numbers; equal values with
                // different digit counts, e.g. "01" and "1", compare as equal here.
                minLen = Math.Min(xNum.Length, yNum.Length);
                // Both numbers ended their spans but the original spans differ in length; the
                // longer span sorts first.
                if (minLen == 0 && xNum.Length == yNum.Length && x.Length != y.Length)
                {
                    return y.Length >= x.Length ? 1 : -1;
                }

                x = xNum;
                y = yNum;
            }
            else if (xc != yc)
            {
                return x.Slice(i, 1).CompareTo(y.Slice(i, 1), stringComparison);
            }
        }

        // One span is a prefix of the other, so the shorter sorts first; this also gives 0 for
        // equal text.
        return x.Length.CompareTo(y.Length);
    }

    /// <summary>
    /// Unify two object to same type. if both objects are number (<c>ulong</c> and <c>BigInteger</c>), returns two <c>BigInteger</c>.
    /// </summary>
    /// <param name="xOut">The x.</param>
    /// <param name="yOut">The y.</param>
    private static void UnifyTypes(ref IComparable xOut, ref IComparable yOut)
    {
        // Only the mixed cases are widened; two ulongs or two BigIntegers are left as they are.
        switch (xOut)
        {
            case ulong xUlong:
                if (yOut is BigInteger)
                {
                    xOut = (BigInteger)xUlong;
                }

                break;
        }

        switch (xOut)
        {
            case BigInteger:
                if (yOut is ulong yUlong)
                {
                    yOut = (BigInteger)yUlong;
                }

                break;
        }
    }

    private static ReadOnlySpan<char> GetNumber(ReadOnlySpan<char> span, out IComparable number)
    {
        int i = 0;
        for (; i < span.Length && char.IsDigit(span[i]); i++)
        {
        }

        var num = span.Slice(0, i);
        // Runs of up to 19 digits always fit a ulong; longer runs, like 20 nines, fall back to
        // BigInteger, which has no upper bound.
        if (ulong.TryParse(num, out var result))
        {
            number = result;
        }
        else
        {
            number = BigInteger.Parse(num, NumberStyles.Integer);
        }

        return span.Slice(i);
    }
}
