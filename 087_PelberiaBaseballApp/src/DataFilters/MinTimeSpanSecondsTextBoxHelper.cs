/*
 * TimeSpan lower-bound helper whose text is a number of seconds. Display is left to
 * CatcherPopTimeFilter.FormatMin, and typed text such as "1.80" parses to 1.8 seconds using the
 * current culture.
 */
using System;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.App.DataFilters
{
	public class MinTimeSpanSecondsTextBoxHelper : MinMaxTextBoxHelperBase<TimeSpan>
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Min; } }

		protected override string ConvertValue(TimeSpan value)
		{
			return CatcherPopTimeFilter.FormatMin(value);
		}

		protected override TimeSpan ConvertValueBack(string text)
		{
			return TimeSpan.FromSeconds(Convert.ToDouble(text));
		}
	}
}
