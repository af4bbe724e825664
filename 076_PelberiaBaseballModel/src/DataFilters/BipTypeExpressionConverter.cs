/*
 * Turns a ball-in-play type filter into a string query expression. The expression matches only the
 * last pitch (lastpitch equal to "true"), combined by And with an Or of one "trajectory" clause
 * per selected option. The trajectory codes come from BipTypeFilter.Mapping.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class BipTypeExpressionConverter :
        IDataFilterExpressionConverter<BipTypeFilter, DataFilterStringExpression>
    {
        #region IDataFilterExpressionConverter

        public DataFilterStringExpression GetExpression(BipTypeFilter filter,
            FilterExpressionContext context = FilterExpressionContext.Default)
        {

            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // An empty filter returns null, so callers must check for it; the context argument is
            // ignored.
            if (filter.IsEmpty) return null;

            return DataFilterStringExpression.And(GetPitchPropertiesExpression(),
                GetNonPitchPropertiesExpression(filter));
        }

        #endregion

        public static string GetPitchPropertiesExpression() =>
            DataFilterStringExpression.Build("lastpitch", "true", CompareOptions.Equal);

        public static string GetNonPitchPropertiesExpression(BipTypeFilter filter)
        {
            // Only selected facets contribute, so selecting two options gives an Or of two
            // trajectory clauses.
            return DataFilterStringExpression.Or(filter.AllFacets.Cast<ISelectableModel<BipTypeFilterOption>>()
                .Where(facet => facet.IsSelected)
                .Select(facet => GetExpression(facet.Model)), false);
        }

        /// <summary>
        /// The Other option also requires pitchtype to be 13 or 14, joined to its trajectory clause
        /// by And; every other option is a plain trajectory clause.
        /// </summary>
        private static string GetExpression(BipTypeFilterOption value) => value switch
        {
            BipTypeFilterOption.Other => DataFilterStringExpression.And(
                DataFilterStringExpression.Build("trajectory",
                    BipTypeFilter.Mapping[value].Cast<int>().ToArray()),
                DataFilterStringExpression.Build("pitchtype", 13, 14)),
            _ => DataFilterStringExpression.Build("trajectory",
                BipTypeFilter.Mapping[value].Cast<int>().ToArray())
        };
    }
}
