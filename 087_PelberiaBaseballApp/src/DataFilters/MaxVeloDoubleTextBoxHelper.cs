/*
 * Velocity upper-bound helper that rounds up before the base formatting, so 92.1 is passed on as
 * 93.
 */
using System;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed class MaxVeloDoubleTextBoxHelper : MinMaxVeloDoubleTextBoxHelperBase
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Max; } }

		protected override string ConvertValue(double value)
		{
			value = Math.Ceiling(value);
			return base.ConvertValue(value);
		}
	}
}
