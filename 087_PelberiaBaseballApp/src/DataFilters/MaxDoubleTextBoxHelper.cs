/*
 * Double upper-bound helper whose display rounds up to a whole number, so 87.2 shows as "88".
 * Parsing and the no-data "--" come from the base class.
 */
using System;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed class MaxDoubleTextBoxHelper : MinMaxDoubleTextBoxHelperBase
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Max; } }

		protected override string ConvertValue(double value)
		{
			return Math.Ceiling(value).ToString();
		}
	}
}
