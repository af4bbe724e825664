/*
 * Turns the shot-result filter into a string expression on the "result" field, listing the int
 * value of each selected and visible FiltrationShotResult facet. Hidden facets are left out even
 * when they are selected.
 */
using System.Linq;

using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.DataFilters.ShotResults;

namespace TelvaRia.Model.DataFilters.ShotResults
{
    public sealed class ShotResultsFilterExpressionConverter
        : DataFilterExpressionConverter<ShotResultsFilter, DataFilterStringExpression>
    {
        public override DataFilterStringExpression GetExpression(ShotResultsFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            var shotResultIds = filter.GetSelectedAndVisibleValues()
                .Select(facet => (int)facet.Value)
                .ToArray();

            return DataFilterStringExpression.Build("result", shotResultIds);
        }
    }
}
