/*
 * Turns each selected, visible value of a plays-and-roots filter into a test against the first
 * five plays and roots slots, and joins the tests with Or. Returns Empty when the filter is empty.
 */
using System.Linq;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;

namespace TelvaRia.Model.DataFilters.DerivedFromAfterPass
{
    public sealed class PlaysAndRootsExpressionConverter : DataFilterExpressionConverter<IPlaysAndRootsFilter, DataFilterStringExpression>
    {
        /// <summary>
        /// Checks slots 0 to 4 only, so a value stored at a later slot does not match. For a value
        /// 12, every {0} becomes 12, giving ten equality tests.
        /// </summary>
        private const string ExpressionTemplate = @"plays.0 eq {0} or plays.1 eq {0} or plays.2 eq {0} or plays.3 eq {0} or plays.4 eq {0} or roots.0 eq {0} or roots.1 eq {0} or roots.2 eq {0} or roots.3 eq {0} or roots.4 eq {0}";
        
        public override DataFilterStringExpression GetExpression(IPlaysAndRootsFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            if (filter.IsEmpty)
            {
                return DataFilterStringExpression.Empty;
            }
            
            return DataFilterStringExpression.Or(filter
                .GetSelectedAndVisibleValues()
                .Select(value => string.Format(ExpressionTemplate, value))
                .ToArray(), true);
        }
    }
}
