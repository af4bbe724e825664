/*
 * Converts velocity filters with the startspeed keyword; all expression building is inherited from
 * the base converter.
 */
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PitchTypeVelocityExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeVelocityFilter>
    {
        protected override string ExpressionKeyword => StartSpeed;
    }
}
