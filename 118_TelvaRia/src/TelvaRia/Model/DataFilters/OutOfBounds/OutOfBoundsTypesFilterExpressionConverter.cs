/*
 * Builds an OR of boolean tests, one for each selected and visible out-of-bounds type.
 */
using System.Linq;

using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.OutOfBounds;

	public sealed class OutOfBoundsTypesFilterExpressionConverter : DataFilterExpressionConverter<OutOfBoundsTypesFilter, DataFilterStringExpression>
{
	public override DataFilterStringExpression GetExpression(OutOfBoundsTypesFilter filter)
	{
		ModelContract.RequiresArgumentNotNull(filter != null, "filter");

		if (filter.IsEmpty)
		{
			return DataFilterStringExpression.Empty;
		}

		// Each value's enum name is lowercased, so ATO becomes an "ato" field compared for
		// equality with true.
		return DataFilterStringExpression.Or(
			filter
				.GetSelectedAndVisibleValues()
				.Select(facet => facet.Value.ToString().ToLower())
				.ToArray()
				.Select(option => DataFilterStringExpression.Build(option, true, CompareOptions.Equal)), true);
	}
}
