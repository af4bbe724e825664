/*
 * Builds a "shot" expression from the integer values of the selected and visible shot types.
 */
using System.Linq;

using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.ShotTypes;

public sealed class ShotTypesFilterExpressionConverter : DataFilterExpressionConverter<ShotTypesFilter, DataFilterStringExpression>
{
	public override DataFilterStringExpression GetExpression(ShotTypesFilter filter)
	{
		ModelContract.RequiresArgumentNotNull(filter != null, "filter");

		if (filter.IsEmpty)
		{
			return DataFilterStringExpression.Empty;
		}

		// Selecting types with values 1 and 4 gives Build("shot", [1, 4]).
		int[] resultTypes = filter.GetSelectedAndVisibleValues().Select(facet => (int)facet.Value).ToArray();
		return DataFilterStringExpression.Build("shot", resultTypes);
	}
}
