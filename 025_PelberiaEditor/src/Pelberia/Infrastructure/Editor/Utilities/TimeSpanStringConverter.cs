using System;
using System.Globalization;

namespace Pelberia.Infrastructure.Editor.Utilities
{
	public sealed class TimeSpanStringConverter
	{
		private static class EnumUtils
		{
			public static bool IsBitSet<T>(T value, T check) where T : IConvertible
			{
				return (value.ToInt32((IFormatProvider?)CultureInfo.InvariantCulture) & check.ToInt32((IFormatProvider?)CultureInfo.InvariantCulture)) == check.ToInt32((IFormatProvider?)CultureInfo.InvariantCulture);
			}
		}

		private const string PaddedFormat = "00";

		private TimeSpanStringConverter()
		{
		}

		public static string ConvertToString(TimeSpan timeValue, ConverterModes mode)
		{
			string text = ":";
			// Negative spans are formatted by magnitude and the "-" is prefixed at the end, so
			// -1.5s becomes "-00:00:01.500".
			bool flag = timeValue < TimeSpan.Zero;
			if (flag)
			{
				timeValue = TimeSpan.Zero - timeValue;
			}
			double num = timeValue.TotalMilliseconds % 1000.0;
			long num2 = (long)timeValue.TotalMilliseconds / 1000;
			if ((mode & ConverterModes.NoMilliseconds) == ConverterModes.NoMilliseconds)
			{
				// Without fractions the seconds round half up, so 1500 ms shows as "00:00:02".
				if (num >= 500.0)
				{
					num2++;
				}
			}
			else if (num > 999.5)
			{
				// A fraction above 999.5 would round to "1000", so it carries into the seconds
				// instead.
				num2++;
				num = 0.0;
			}
			long num3 = num2 / 60;
			long num4 = num3 / 60;
			num2 -= num3 * 60;
			num3 -= num4 * 60;
			bool flag2 = false;
			string text2 = "";
			string text3 = "";
			if (!EnumUtils.IsBitSet(mode, ConverterModes.NoLeadingZeros))
			{
				text3 = "00";
			}
			// With NoLeadingZeros, zero hours and minutes are left out. Once any field is written,
			// later fields are padded to two digits, so 65 s shows as "1:05".
			if (((!EnumUtils.IsBitSet(mode, ConverterModes.NoLeadingZeros) || num4 != 0L) | flag2) ? true : false)
			{
				text2 = text2 + num4.ToString(text3, (IFormatProvider)CultureInfo.CurrentCulture) + text;
				flag2 = true;
				text3 = "00";
			}
			if (((!EnumUtils.IsBitSet(mode, ConverterModes.NoLeadingZeros) || num3 != 0L) | flag2) ? true : false)
			{
				text2 = text2 + num3.ToString(text3, (IFormatProvider)CultureInfo.CurrentCulture) + text;
				flag2 = true;
				text3 = "00";
			}
			text2 += num2.ToString(text3, (IFormatProvider)CultureInfo.CurrentCulture);
			if (!EnumUtils.IsBitSet(mode, ConverterModes.NoMilliseconds))
			{
				if ((mode & ConverterModes.TenthSecond) == ConverterModes.TenthSecond)
				{
					// The clamp keeps tenths to one digit: 1970 ms gives 10 tenths, which is shown
					// as "1.9" with no carry.
					long num5 = Math.Min(9L, (long)(num / 100.0 + 0.5));
					text2 = text2 + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + num5.ToString("0", (IFormatProvider)CultureInfo.CurrentCulture);
				}
				else
				{
					long num6 = (long)(num + 0.5);
					text2 = text2 + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + num6.ToString("000", (IFormatProvider)CultureInfo.CurrentCulture);
				}
			}
			if (flag)
			{
				text2 = "-" + text2;
			}
			return text2;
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
