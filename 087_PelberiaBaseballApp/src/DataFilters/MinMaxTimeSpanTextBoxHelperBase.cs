/*
 * TimeSpan bounds are shown as hours and minutes, so one hour five minutes appears as "1:05", and
 * TimeSpan.Parse reads them back.
 */
using System;

namespace Pelberia.Baseball.App.DataFilters
{
	public abstract class MinMaxTimeSpanTextBoxHelperBase : MinMaxTextBoxHelperBase<TimeSpan>
	{
		protected override string ConvertValue(TimeSpan value)
		{
			return value.ToString(@"h\:mm");
		}

		protected override TimeSpan ConvertValueBack(string text)
		{
			return TimeSpan.Parse(text);
		}
	}
}
