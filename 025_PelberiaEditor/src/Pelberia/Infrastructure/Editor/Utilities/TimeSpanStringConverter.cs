/*
 * Formats a TimeSpan as hours:minutes:seconds with an optional fraction that uses the current
 * culture's decimal separator. The ConverterModes flags choose whether milliseconds are dropped by
 * rounding to the nearest second, shown as tenths, or shown as three digits, and whether zero
 * leading fields are left out. A negative value is formatted by its magnitude and then given a
 * minus sign.
 */
using System;
using System.Globalization;

namespace Pelberia.Infrastructure.Editor.Utilities
{
	public sealed class TimeSpanStringConverter
	{
		private static class EnumUtils
		{
			/// <summary>
			/// True only when every bit of check is also set in value.
			/// </summary>
			public static bool IsBitSet<T>(T value, T check) where T : IConvertible
			{
				return (value.ToInt32(CultureInfo.InvariantCulture) & check.ToInt32(CultureInfo.InvariantCulture)) == check.ToInt32(CultureInfo.InvariantCulture);
			}
		}

		private const string PaddedFormat = "00";

		private TimeSpanStringConverter()
		{
		}

		public static string ConvertToString(TimeSpan timeValue, ConverterModes mode)
		{
			string separator = ":";
			bool isNegative = timeValue < TimeSpan.Zero;
			if (isNegative)
			{
				timeValue = TimeSpan.Zero - timeValue;
			}
			double milliseconds = timeValue.TotalMilliseconds % 1000.0;
			long seconds = (long)timeValue.TotalMilliseconds / 1000;
			if ((mode & ConverterModes.NoMilliseconds) == ConverterModes.NoMilliseconds)
			{
				if (milliseconds >= 500.0)
				{
					seconds++;
				}
			}
			else if (milliseconds > 999.5)
			{
				seconds++;
				milliseconds = 0.0;
			}
			// Example: 3725.6 s with NoMilliseconds rounds up to 3726 s, which gives 1 h, 2 min
			// and 6 s, formatted as "01:02:06".
			long minutes = seconds / 60;
			long hours = minutes / 60;
			seconds -= minutes * 60;
			minutes -= hours * 60;
			bool fieldWritten = false;
			string result = "";
			string format = "";
			if (!EnumUtils.IsBitSet(mode, ConverterModes.NoLeadingZeros))
			{
				format = PaddedFormat;
			}
			// Once a field is written, every later field is written too and padded to two digits,
			// so NoLeadingZeros gives "1:02:06" rather than "1:2:6".
			if (((!EnumUtils.IsBitSet(mode, ConverterModes.NoLeadingZeros) || hours != 0L) | fieldWritten) ? true : false)
			{
				result = result + hours.ToString(format, CultureInfo.CurrentCulture) + separator;
				fieldWritten = true;
				format = PaddedFormat;
			}
			if (((!EnumUtils.IsBitSet(mode, ConverterModes.NoLeadingZeros) || minutes != 0L) | fieldWritten) ? true : false)
			{
				result = result + minutes.ToString(format, CultureInfo.CurrentCulture) + separator;
				fieldWritten = true;
				format = PaddedFormat;
			}
			result += seconds.ToString(format, CultureInfo.CurrentCulture);
			if (!EnumUtils.IsBitSet(mode, ConverterModes.NoMilliseconds))
			{
				if ((mode & ConverterModes.TenthSecond) == ConverterModes.TenthSecond)
				{
					// Clamped because 950 ms or more would round to 10 tenths, which cannot carry
					// into the seconds here.
					long tenths = Math.Min(9L, (long)(milliseconds / 100.0 + 0.5));
					result = result + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + tenths.ToString("0", CultureInfo.CurrentCulture);
				}
				else
				{
					long wholeMilliseconds = (long)(milliseconds + 0.5);
					result = result + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + wholeMilliseconds.ToString("000", CultureInfo.CurrentCulture);
				}
			}
			if (isNegative)
			{
				result = "-" + result;
			}
			return result;
		}
	}

	[Flags]
	public enum ConverterModes
	{
		NoMilliseconds = 0x1,
		NoLeadingZeros = 0x2,
		TenthSecond = 0x4
	}
}
