/*
 * Double lower-bound helper whose display rounds down to a whole number, so 87.8 shows as "87".
 * Parsing and the no-data "--" come from the base class.
 */
using System;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed class MinDoubleTextBoxHelper : MinMaxDoubleTextBoxHelperBase
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Min; } }

		protected override string ConvertValue(double value)
		{
			return Math.Floor(value).ToString();
		}
	}
}
