/*
 * Turns a play-type group filter into a string expression on the "play" column, listing each
 * selected play type cast to an int. When nothing is selected, it returns the empty expression.
 */
using System.Linq;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using Pelberia.Common;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    using SE = DataFilterStringExpression;

    public sealed class PlayTypeGroupFilterExpressionConverter : DataFilterExpressionConverter<IPlayTypeGroupFilter, SE>
    {
        public override SE GetExpression( IPlayTypeGroupFilter filter )
        {
            // A null filter is rejected before any property is read.
            ModelContract.RequiresArgumentNotNull( filter != null, "filter" );
            var selectedPlayTypes = filter.GetSelectedPlayTypes();
            if ( !selectedPlayTypes.Any() )
            {
                return SE.Empty;
            }

            var values = selectedPlayTypes.Cast<int>().ToArray();
            return (SE) SE.Build( "play", values );
        }
    }
}
