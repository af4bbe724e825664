/*
 * Converts play-type filters into a string expression on the "play" column that lists the selected
 * play types as ints. The IPlayTypeFilter override casts to IPlayTypeFilterBase and delegates to a
 * public overload, so any filter base can be converted the same way.
 */
using System.Linq;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.Reporting;
using Pelberia.Common;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    using SE = DataFilterStringExpression;

    public sealed class PlayTypesFilterExpressionConverter : DataFilterExpressionConverter<IPlayTypeFilter, SE>
    {
        public override SE GetExpression( IPlayTypeFilter filter )
        {
            return GetExpression( (IPlayTypeFilterBase)filter );
        }

        /// <summary>
        /// Returns the empty expression when nothing is selected, and rejects a null filter first.
        /// </summary>
        public SE GetExpression( IPlayTypeFilterBase filter )
        {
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
