using System;
using System.Globalization;

namespace Pelberia.Baseball.App.DataFilters
{
	public abstract class MinMaxVeloDoubleTextBoxHelperBase : MinMaxTextBoxHelperBase<double>
	{
		protected override double ConvertParentValue(double value)
		{
			// Parent speeds are taken as whole numbers.
			return Math.Round(value);
		}

		protected override string ConvertValue(double value)
		{
			// Speed text goes through the same converter as the velocity filter view, using the
			// current culture, so both show and parse alike.
			return (string)PitchTypeVelocityFilterView.VelocityTextConverter.Convert(value, typeof(string), null, CultureInfo.CurrentCulture);
		}

		protected override double ConvertValueBack(string text)
		{
			return (double)PitchTypeVelocityFilterView.VelocityTextConverter.ConvertBack(text, typeof(double), null, CultureInfo.CurrentCulture);
		}
	}
}
