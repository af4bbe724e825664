/*
 * Formats a byte count as human-readable size text. It accepts uint, ulong and long, plus
 * DynamicData's Optional of ulong or long. Each type's maximum value, an empty Optional and any
 * other input show CommonTexts.NotAvailable, and a zero count can be replaced by
 * ZeroValueSubstitute. The pattern match unwraps or casts each value to ulong and passes the count
 * with its not-available flag to ConvertBytes.
 */
using System;
using System.Globalization;
using Pelberia.Editor.Infrastructure.Utilities;
using static Pelberia.Editor.Model.Constants;
using DynamicData.Kernel;

namespace Pelberia.Editor.View.ValueConverters;

public class LongToReadableFileSizeValueConverter : ConverterBase
{
    /// <summary>
    /// When null, zero is formatted like any other count.
    /// </summary>
    public string ZeroValueSubstitute { get; set; }

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // For long values the maximum is tested on the long before the cast, because long.MaxValue
        // cast to ulong is not ulong.MaxValue.
        return value switch
        {
            uint uintValue => ConvertBytes(uintValue, uintValue == uint.MaxValue),
            ulong ulongValue => ConvertBytes(ulongValue, ulongValue == ulong.MaxValue),
            Optional<ulong> optionalUlongValue => ConvertOptionalBytes(optionalUlongValue, i => i, k => k == ulong.MaxValue),
            long longValue => ConvertBytes((ulong)longValue, longValue == long.MaxValue),
            Optional<long> optionalLongValue => ConvertOptionalBytes(optionalLongValue, o => (ulong)o,
                p => p == long.MaxValue),
            _ => CommonTexts.NotAvailable
        };
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    string ConvertBytes(ulong bytes, bool isNotAvailable)
    {
        // A zero count can never equal a maximum value, so the substitute applies whether or not
        // the value is flagged as not available.
        if (bytes == 0 && ZeroValueSubstitute != null)
        {
            return ZeroValueSubstitute;
        }

        return isNotAvailable ? CommonTexts.NotAvailable : DiskSpaceUtilities.GetHumanReadableBytesDescription(bytes);
    }

    /// <summary>
    /// The two delegates let one method serve both Optional types: one turns the unwrapped value
    /// into a byte count, the other tests the original value for its type's maximum.
    /// </summary>
    string ConvertOptionalBytes<T>(Optional<T> value, Func<T, ulong> convertToBytes, Func<T, bool> isNotAvailable) where T : struct
    {
        if (!value.HasValue)
        {
            return CommonTexts.NotAvailable;
        }

        var unwrapped = value.Value;

        return ConvertBytes(convertToBytes(unwrapped), isNotAvailable(unwrapped));
    }
}
