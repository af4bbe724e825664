/*
 * Converts the selected and visible period facets into an OR of per-period clauses, each matching
 * the period number and a clock window.
 */
using System.Linq;

using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.PeriodTime;

public sealed class PeriodTimeFilterExpressionConverter : DataFilterExpressionConverter<PeriodTimeFilter, DataFilterStringExpression>
{
	/// <summary>
	/// Selection bounds are multiplied by 600 into clock units; for example, period 2 selected from
	/// 3 to 5 gives period == 2, clock &gt;= 1800 and clock &lt;= 3000.
	/// </summary>
	private const int ClockMultiplier = 600;

	public override DataFilterStringExpression GetExpression(PeriodTimeFilter filter)
	{
		ModelContract.RequiresArgumentNotNull(filter != null, "filter");

		if (filter.IsEmpty)
		{
			return DataFilterStringExpression.Empty;
		}

		string periodsExpression = DataFilterStringExpression.Or(
			filter
				.GetSelectedAndVisibleValues()
				.Select(facet => new
				{
					facet.SelectionStart,
					facet.SelectionEnd,
					facet.Period
				})
				.ToArray()
				.Select(period =>
					DataFilterStringExpression.And(
						DataFilterStringExpression.Build("period", period.Period, CompareOptions.Equal),
						DataFilterStringExpression.Build("clock", period.SelectionStart * ClockMultiplier, CompareOptions.GreaterOrEqual),
						DataFilterStringExpression.Build("clock", period.SelectionEnd * ClockMultiplier, CompareOptions.LessOrEqual)
					)
				), true);

		// The OR expression is wrapped in an AND with no other terms.
		return DataFilterStringExpression.And(periodsExpression);
	}
}
