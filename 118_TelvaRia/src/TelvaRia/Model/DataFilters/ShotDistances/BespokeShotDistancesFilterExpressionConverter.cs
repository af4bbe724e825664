/*
 * Turns the bespoke distance filter into a string expression on the "distance" field. Each
 * selected and visible facet contributes its enum value cast to int, so selecting Long3pt and
 * Shortto17 puts both integer codes in one expression.
 */
using System.Linq;

using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.DataFilters.ShotDistances;

namespace TelvaRia.Model.DataFilters.ShotDistances
{
    public sealed class BespokeShotDistancesFilterExpressionConverter
        : DataFilterExpressionConverter<BespokeShotDistancesFilter, DataFilterStringExpression>
    {
        public override DataFilterStringExpression GetExpression(BespokeShotDistancesFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            var shotResultIds = filter.GetSelectedAndVisibleValues()
                .Select(facet => (int)facet.Value)
                .ToArray();

            return DataFilterStringExpression.Build("distance", shotResultIds);
        }
    }
}
