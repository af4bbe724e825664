/*
 * Builds the query for the whole half-court defense group. It converts the defense and double-trap
 * child filters and joins both results with And, so a shot must match both parts. The child
 * converters are created here rather than looked up.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.DefenseHalfCourt
{
    public sealed class DefenseHalfCourtExpressionConverter : DataFilterExpressionConverter<DefenseHalfCourtFilter, DataFilterStringExpression>
    {
        public override DataFilterStringExpression GetExpression(DefenseHalfCourtFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // Context is read at this moment and copied into each child, so it has to be set on
            // this converter before GetExpression is called.
            var defenseFilterExpressionConverter = new DefenseFilterExpressionConverter()
            {
                Context = Context
            };

            var doubleTrapFilterExpressionConverter = new DoubleTrapFilterExpressionConverter()
            {
                Context = Context
            };

            var defenseFilterSelectionsExpression = defenseFilterExpressionConverter.GetExpression(filter.DefenseFilter);
            var doubleTrapFilterSelectionsExpression = doubleTrapFilterExpressionConverter.GetExpression(filter.DoubleTrapFilter);

            return DataFilterStringExpression.And(defenseFilterSelectionsExpression, doubleTrapFilterSelectionsExpression);
        }
    }
}
