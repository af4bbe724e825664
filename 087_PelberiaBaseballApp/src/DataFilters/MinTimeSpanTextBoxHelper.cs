/*
 * TimeSpan lower-bound helper shown as hours and minutes through the base format. A zero span
 * displays as "--" and "--" parses back to zero, so the marker round-trips.
 */
using System;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed class MinTimeSpanTextBoxHelper : MinMaxTimeSpanTextBoxHelperBase
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Min; } }

		protected override string ConvertValue(TimeSpan value)
		{
			if (value == TimeSpan.Zero) return @"--";
			return base.ConvertValue(value);
		}

		protected override TimeSpan ConvertValueBack(string text)
		{
			if (text == @"--") return TimeSpan.Zero;
			return base.ConvertValueBack(text);
		}
	}
}
