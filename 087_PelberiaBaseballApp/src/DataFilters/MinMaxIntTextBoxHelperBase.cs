/*
 * Integer bounds are shown with ToString and parsed with Convert.ToInt32, which throws on
 * non-numeric text.
 */
using System;

namespace Pelberia.Baseball.App.DataFilters
{
	public abstract class MinMaxIntTextBoxHelperBase : MinMaxTextBoxHelperBase<int>
	{
		protected override string ConvertValue(int value)
		{
			return value.ToString();
		}

		protected override int ConvertValueBack(string text)
		{
			return Convert.ToInt32(text);
		}
	}
}
