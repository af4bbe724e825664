/*
 * Turns an opponents selection into a string expression over the selected teams' numeric ids.
 */
using System.Linq;

using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.Opponents;

public sealed class OpponentsFilterExpressionConverter : DataFilterExpressionConverter<OpponentsFilter, DataFilterStringExpression>
{
	public override DataFilterStringExpression GetExpression(OpponentsFilter filter)
	{
		ModelContract.RequiresArgumentNotNull(filter != null, "filter");

		uint[] ids = (from t in filter.Selected
					  select t.Id.Iid).ToArray();

		// The side is flipped from the team context: if the context is defensive with teams 3 and
		// 7 selected, the expression is built on "offensiveteam" with [3, 7].
		DataFilterStringExpression expression = DataFilterStringExpression.Build(filter.Defensive ? "offensiveteam" : "defensiveteam", ids);

		return expression;
	}
}
