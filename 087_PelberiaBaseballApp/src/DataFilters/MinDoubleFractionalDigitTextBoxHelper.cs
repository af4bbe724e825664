/*
 * Converts a double lower bound to and from text with one decimal place, using the current culture
 * both ways. The NonZero subclass shows 0 as "--" and reads "--" back as 0.
 */
using System;

namespace Pelberia.Baseball.App.DataFilters
{
	public class MinDoubleFractionalDigitTextBoxHelper : MinMaxDoubleTextBoxHelperBase
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Min; } }

		protected override double ConvertParentValue(double value)
		{
			return Math.Round(value, 1);
		}

		protected override string ConvertValue(double value)
		{
			return Math.Round(value, 1).ToString();
		}

		protected override double ConvertValueBack(string text)
		{
			return Math.Round(double.Parse(text), 1);
		}
	}

	public sealed class MinDoubleFractionalDigitNonZeroTextBoxHelper : MinDoubleFractionalDigitTextBoxHelper
	{
		protected override string ConvertValue(double value)
		{
			// Example: 0.0 gives "--", and 2.04 gives "2" under a culture whose decimal mark is a
			// period.
			if (value == 0.0) return @"--";
			return base.ConvertValue(value);
		}

		protected override double ConvertValueBack(string text)
		{
			if (text == @"--") return 0.0;
			return base.ConvertValueBack(text);
		}
	}
}
