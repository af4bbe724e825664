/*
 * Integer range helper that marks itself as the upper bound.
 */
namespace Pelberia.Baseball.App.DataFilters
{
	public class MaxIntTextBoxHelper : MinMaxIntTextBoxHelperBase
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Max; } }
	}
}
