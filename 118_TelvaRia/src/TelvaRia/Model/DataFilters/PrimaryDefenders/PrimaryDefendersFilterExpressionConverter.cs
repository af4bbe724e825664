/*
 * Turns the primary defenders that are both selected and visible into a "defensiveplayer" string
 * expression built from their Iid values.
 */
using System.Linq;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Model.DataFilters.PrimaryDefenders
{
    /// <summary>
    /// Converts Primary defenders filter into data filter string expression.
    /// </summary>
    public sealed class PrimaryDefendersFilterExpressionConverter : DataFilterExpressionConverter<PrimaryDefendersFilter, DataFilterStringExpression>
    {
        /// <inheritdoc/>
        public override DataFilterStringExpression GetExpression(PrimaryDefendersFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, "filter");

            // An empty selection produces an empty array, which is still passed to Build.
            var values = filter.GetSelectedAndVisibleValues().Select(facet => facet.Id.Iid).ToArray();
            return (DataFilterStringExpression)DataFilterStringExpression.Build("defensiveplayer", values);
        }
    }
}
