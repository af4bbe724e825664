/*
 * TimeSpan upper-bound helper whose text is a number of seconds. Display is left to
 * CatcherPopTimeFilter.FormatMax, and typed text such as "1.95" parses to 1.95 seconds using the
 * current culture.
 */
using System;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.App.DataFilters
{
	public class MaxTimeSpanSecondsTextBoxHelper : MinMaxTextBoxHelperBase<TimeSpan>
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Max; } }

		protected override string ConvertValue(TimeSpan value)
		{
			return CatcherPopTimeFilter.FormatMax(value);
		}

		protected override TimeSpan ConvertValueBack(string text)
		{
			return TimeSpan.FromSeconds(Convert.ToDouble(text));
		}
	}
}
