/*
 * Builds the server query text for a lineup filter from its selected facets, with one clause for
 * players on court and one for players off court. The two clauses are joined with And.
 */
using System.Linq;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.Lineup
{
    public class LineupFilterExpressionConverter<TFilter> : DataFilterExpressionConverter<TFilter, DataFilterStringExpression>
        where TFilter : ILineupFilter
    {  
        public override DataFilterStringExpression GetExpression(TFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, "filter");

            // An empty filter returns the Empty expression before any facet is inspected.
            if (filter.IsEmpty)
            {
                return DataFilterStringExpression.Empty;
            }
            
            var selectedFacets =
                filter.AllFacets.OfType<LineupFilterFacet>()
                    .Where(facet => facet.IsSelected)
                    .ToList();

            // The ids keep the order of AllFacets. A selected facet goes into one list or the
            // other depending on which court flag is set.
            var onCourtIds = selectedFacets.Where(facet => facet.OnCourt)
                .Select(facet => facet.Model.Id.Iid).ToList();

            var offCourtIds = selectedFacets.Where(facet => facet.OffCourt)
                .Select(facet => facet.Model.Id.Iid).ToList();

            // Example: an offensive filter with players 12 and 7 on court and 30 off court gives
            // "onoffense all [12, 7]" and "onoffense nin [30]".
            var offenceDefenceString = filter.Offense ? "onoffense" : "ondefense";

            string onCourtPart = null;
            string offCourtPart = null;

            if (onCourtIds.Any())
            {
                var onCourtIdsString = string.Join(", ", onCourtIds);
                onCourtPart = $"{offenceDefenceString} all [{onCourtIdsString}]";
            }

            if (offCourtIds.Any())
            {
                var offCourtIdsString = string.Join(", ", offCourtIds);
                offCourtPart = $"{offenceDefenceString} nin [{offCourtIdsString}]";
            }

            // A list with no ids leaves its part null, so And receives null for that clause.
            return DataFilterStringExpression.And(onCourtPart, offCourtPart);
        }
    }
}
