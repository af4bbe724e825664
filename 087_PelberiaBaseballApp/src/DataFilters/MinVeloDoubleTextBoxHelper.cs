/*
 * Velocity lower-bound helper that rounds down before the base formatting, so 85.9 is passed on as
 * 85.
 */
using System;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed class MinVeloDoubleTextBoxHelper : MinMaxVeloDoubleTextBoxHelperBase
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Min; } }

		protected override string ConvertValue(double value)
		{
			value = Math.Floor(value);
			return base.ConvertValue(value);
		}
	}
}
