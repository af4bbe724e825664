/*
 * Builds a string expression for the spread filter from its first selected and visible range. Rows
 * with isHome true are compared with the range as chosen. Rows with isHome false are compared with
 * the range negated, so its ends swap. The two branches are joined by OR, and the exclusion flag
 * decides whether rows inside or outside the range match.
 */
using System.Linq;

using TelvaRia.Model.DataFilters.Spread;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Model.DataFilters.Spread
{
    public sealed class SpreadFilterExpressionConverter
        : DataFilterExpressionConverter<SpreadFilter, DataFilterStringExpression>
    {
        public override DataFilterStringExpression GetExpression(SpreadFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // An unselected facet and a missing selected visible value both yield
            // DataFilterStringExpression.Empty.
            if(filter.IsEmpty)
                return DataFilterStringExpression.Empty;

            // Only the first value is used, matching the filter's single facet.
            var availableSpread = filter.GetSelectedAndVisibleValues().FirstOrDefault();
            if(availableSpread == null)
                return DataFilterStringExpression.Empty;

            return GetExpression(availableSpread);
        }

        private DataFilterStringExpression GetExpression(SpreadDefinition availableSpread)
        {
            if(!availableSpread.IsExcluded)
                return GetNonExcludedExpression(availableSpread);

            return GetExcludedExpression(availableSpread);
        }

        /// <summary>
        /// Matches rows outside the range. For a range of -3 to 7, home rows need a spread above 7
        /// or below -3, and away rows need a spread below -7 or above 3.
        /// </summary>
        private DataFilterStringExpression GetExcludedExpression(SpreadDefinition availableSpread)
        {
            return DataFilterStringExpression.Or(

                DataFilterStringExpression.And(
                    DataFilterStringExpression.Build("isHome", true, CompareOptions.Equal),
                    DataFilterStringExpression.Or(
                        DataFilterStringExpression.Build("spread", availableSpread.SelectionEnd, CompareOptions.Greater),
                        DataFilterStringExpression.Build("spread", availableSpread.SelectionStart, CompareOptions.Less))),

                DataFilterStringExpression.And(
                    DataFilterStringExpression.Build("isHome", false, CompareOptions.Equal),
                    DataFilterStringExpression.Or(
                        DataFilterStringExpression.Build("spread", -availableSpread.SelectionEnd, CompareOptions.Less),
                        DataFilterStringExpression.Build("spread", -availableSpread.SelectionStart, CompareOptions.Greater))));
        }

        /// <summary>
        /// Uses inclusive bounds. For a range of -3 to 7, home rows need a spread from -3 to 7 and
        /// away rows a spread from -7 to 3, because negating swaps which end is the lower one.
        /// </summary>
        private DataFilterStringExpression GetNonExcludedExpression(SpreadDefinition availableSpread)
        {
            return DataFilterStringExpression.Or(

                DataFilterStringExpression.And(
                    DataFilterStringExpression.Build("isHome", true, CompareOptions.Equal),
                    DataFilterStringExpression.Build("spread", availableSpread.SelectionEnd, CompareOptions.LessOrEqual),
                    DataFilterStringExpression.Build("spread", availableSpread.SelectionStart, CompareOptions.GreaterOrEqual)),

                DataFilterStringExpression.And(
                    DataFilterStringExpression.Build("isHome", false, CompareOptions.Equal),
                    DataFilterStringExpression.Build("spread", -availableSpread.SelectionEnd, CompareOptions.GreaterOrEqual),
                    DataFilterStringExpression.Build("spread", -availableSpread.SelectionStart, CompareOptions.LessOrEqual)));
        }
    }
}
