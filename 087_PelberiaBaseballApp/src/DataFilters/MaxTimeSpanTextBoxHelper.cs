/*
 * TimeSpan upper-bound helper shown as hours and minutes through the base format. A zero span
 * displays as "--" and "--" parses back to zero, so the marker round-trips.
 */
using System;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed class MaxTimeSpanTextBoxHelper : MinMaxTimeSpanTextBoxHelperBase
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Max; } }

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
