/*
 * Integer upper-bound helper whose parsed value is raised to at least 1, so "0" becomes 1.
 */
namespace Pelberia.Baseball.App.DataFilters
{
	public sealed class MaxPitcherCountTextBoxHelper : MaxIntTextBoxHelper
	{
		protected override int ConvertValueBack(string text)
		{
			var value = base.ConvertValueBack(text);
			if (value < 1) value = 1;
			return value;
		}
	}
}
