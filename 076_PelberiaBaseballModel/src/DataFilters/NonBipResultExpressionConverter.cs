/*
 * Converts a non-ball-in-play result filter into a string expression: the last pitch of the at-bat
 * AND an OR of one condition per selected option. Ordinary options test "atbattype" against the
 * AtBatResult values that NonBipResultFilter.Mapping lists for them. Other is handled by exclusion
 * instead: it rules out every result mapped to the remaining options and the default result, and
 * it adds a pitch type restriction.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using static System.ModelContract;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class NonBipResultExpressionConverter: IDataFilterExpressionConverter<NonBipResultFilter, DataFilterStringExpression>
    {
        public DataFilterStringExpression GetExpression(NonBipResultFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            RequiresArgumentNotNull(filter != null, nameof(filter));
            // Limiting rows to the last pitch matches NonBipResultFilter.IsFiltered, which also
            // ignores any pitch that does not end its at-bat.
            string lastPitch = DataFilterStringExpression.Build("lastpitch", "true", CompareOptions.Equal);

            string nonPitchPropertiesCondition = GetNonPitchPropertiesExpression(filter);

            return (DataFilterStringExpression)DataFilterStringExpression.And(lastPitch, nonPitchPropertiesCondition);
        }
            
        public static string GetNonPitchPropertiesExpression(NonBipResultFilter filter)
        {
            // The query is lazy and is only evaluated inside Or, which joins the clauses without
            // enclosing them.
            var selectedExpressions = filter.AllFacets.Cast<ISelectableModel<NonBipResultFilterOption>>().Where(facet => facet.IsSelected).Select(facet => GetExpression(facet.Model));

            return DataFilterStringExpression.Or(selectedExpressions, enclose: false);
        }
            
        private static string GetExpression(NonBipResultFilterOption value)
        {
            // "Other" results (like summon of coach or CS at second) have unpredicted values for atbattype parameter
            // To solve this "Other" will exclude all values existing in the filter plus 0.
            if (value == NonBipResultFilterOption.Other)
            {
                // The default of the enum is the value whose integer code is zero.
                const AtBatResult noPitch = default;

                // Flattens the result sets of all non-Other options, so a result mapped to Walk or
                // Strikeout never counts as Other. The enum values are cast to their integer
                // codes.
                int[] atBatTypesInValues = NonBipResultFilter.ValuesWithoutOther
                                                             .SelectMany(v => NonBipResultFilter.Mapping[v])
                                                             .Append(noPitch)
                                                             .Cast<int>()
                                                             .ToArray();

                // This numbers correspond to Pitchout and IntentionalPitchout
                string restrictionForPitchTouts = DataFilterStringExpression.Build(
                    "pitchtype", 
                    CompareOptions.NotEqual, 
                    new[] { 13, 14 });
                
                string excludenNonExistingAtBats = DataFilterStringExpression.Build(
                    "atbattype", 
                    CompareOptions.Nin, 
                    atBatTypesInValues);

                // Both conditions must hold for a row to count as Other.
                return DataFilterStringExpression.And(restrictionForPitchTouts, excludenNonExistingAtBats);
            }

            // For Walk the mapping holds one result, so this builds a test against a one-element
            // array. Strikeout maps to six results and yields six codes.
            return DataFilterStringExpression.Build(
                "atbattype",
                NonBipResultFilter.Mapping[value].Cast<int>().ToArray());
        }
    }
}
