/*
 * Integer range helper that marks itself as the lower bound.
 */
namespace Pelberia.Baseball.App.DataFilters
{
	public class MinIntTextBoxHelper : MinMaxIntTextBoxHelperBase
	{
		protected override MinMaxHelperType HelperType { get { return MinMaxHelperType.Min; } }
	}
}
