/*
 * Double range bounds display as whole numbers in the invariant culture and show "--" when the
 * facet's range group has no metric data. Typed "--" reads back as 0.
 */
using System;
using System.Globalization;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.App.DataFilters
{
	public abstract class MinMaxDoubleTextBoxHelperBase : MinMaxTextBoxHelperBase<double>
	{
		protected override string FormatDisplay(double value, IChildRange<double> facet)
		{
			// A null facet, or a parent of another type, skips the no-data check and formats
			// normally.
			var rangeFilter = facet?.Parent as RangeFilterFacetGroup<double>;

			if (rangeFilter is not null && rangeFilter.HasMetricData is false)
				return "--";

			return this.ConvertValue(value);
		}

		protected override string ConvertValue(double value)
		{
			return Math.Round(value).ToString(CultureInfo.InvariantCulture);
		}

		protected override double ConvertValueBack(string text)
		{
			if (text == @"--") return 0.0;
			// Math.Round uses banker's rounding by default, so "2.5" becomes 2 and "3.5" becomes
			// 4.
			double number = Math.Round(double.Parse(text));
			return number;
		}
	}
}
