/*
 * Velocity bound conversion built on PitchTypeVelocityFilterView.VelocityTextConverter and
 * Converters.Localization. Typed text goes through ConvertBack and then LocalizeVelocityReverse.
 * Values from the parent are rounded to whole numbers.
 */
using System;
using System.Globalization;

namespace Pelberia.Baseball.App.DataFilters
{
	public abstract class MinMaxVeloDoubleTextBoxHelperBase : MinMaxTextBoxHelperBase<double>
	{
		protected override double ConvertParentValue(double value)
		{
			// Example: 91.6 becomes 92.
			return Math.Round(value);
		}

		// Bounds are kept in mph and shown (floored or ceiled) and typed in the settings' speed unit.
		protected override string FormatDisplay(double value, Pelberia.Baseball.Model.IChildRange<double> facet)
			=> ConvertValue(Converters.Localization.GetVelocityInCurrentUnit(value, true, 2));

		/// <summary>
		/// The Min and Max subclasses floor or ceil the value before calling this, so
		/// FormatDisplay's converted velocity reaches the converter as a whole number.
		/// </summary>
		protected override string ConvertValue(double value)
		{
			return (string)PitchTypeVelocityFilterView.VelocityTextConverter.Convert(value, typeof(string), null, CultureInfo.CurrentCulture);
		}

		protected override double ConvertValueBack(string text)
		{
			return Converters.Localization.LocalizeVelocityReverse((double)PitchTypeVelocityFilterView.VelocityTextConverter.ConvertBack(text, typeof(double), null, CultureInfo.CurrentCulture));
		}
	}
}
