/*
 * Turns a left/right handedness filter into one string filter expression by converting its three
 * sub-filters (pitcher hand, hitter hand, pitcher-versus-hitter combination) into fragments and
 * joining them with OR. The pitcher and hitter fragments test the "pitcherthrows" or "batterstand"
 * field against the database hand codes of the selected facets. Each selected combination becomes
 * an AND of two equality tests, one on each field, built from its entry in
 * LeftRightFilter.PitcherHitterHandFilter.Mapping.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using static System.ModelContract;

namespace Pelberia.Baseball.Model.DataFilters;

[SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Using contracts")]
sealed class LeftRightExpressionConverter: IDataFilterExpressionConverter<LeftRightFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(LeftRightFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        RequiresArgumentNotNull(filter != null, nameof(filter));
        // The three fragments are built in this order and combined with OR, so a pitch matches
        // when it satisfies any one sub-filter's fragment.
        var expressions = new[] { GetExpression(filter.Pitcher), GetExpression(filter.Hitter), GetExpression(filter.PitcherHitter) };

        return (DataFilterStringExpression)DataFilterStringExpression.Or(expressions);
    }
        
    private static string GetExpression(LeftRightFilter.PitcherHandFilter filter)
    {
        // Only selected facets count; each facet's Hand is converted with ToDbHand so the
        // expression compares stored integer codes, not enum names.
        int[] handsSelected = filter.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<Hand>>().Select(f => f.Model.ToDbHand()).ToArray();

        return DataFilterStringExpression.Build("pitcherthrows", handsSelected);
    }
        
    private static string GetExpression(LeftRightFilter.HitterHandFilter filter)
    {
        int[] handsSelected = filter.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<Hand>>().Select(f => f.Model.ToDbHand()).ToArray();
            
        return DataFilterStringExpression.Build("batterstand", handsSelected);
    }
        
    public static string GetExpression(LeftRightFilter.PitcherHitterHandFilter filter)
    {
        // Each selected combination becomes its own AND clause, and enclose: false joins those
        // clauses with OR without extra wrapping.
        string[] selectedExpressions = filter.AllFacets.Cast<ISelectableModel<HandsMixedOption>>().Where(facet => facet.IsSelected).Select(facet => GetExpression(facet.Model)).ToArray();

        return DataFilterStringExpression.Or(selectedExpressions, enclose: false);
    }
        
    /// <summary>
    /// Looks up the option's Mapping entry twice and takes the first element of each side: the
    /// first side gives the pitcher's hand and the second gives the batter's.
    /// </summary>
    private static string GetExpression(HandsMixedOption model)
    {
        return DataFilterStringExpression.And
        (
            DataFilterStringExpression.Build
            (
                "pitcherthrows", 
                LeftRightFilter.PitcherHitterHandFilter.Mapping[model].Item1.Item1.ToDbHand(), 
                CompareOptions.Equal
            ),
            DataFilterStringExpression.Build
            (
                "batterstand", 
                LeftRightFilter.PitcherHitterHandFilter.Mapping[model].Item2.Item1.ToDbHand(), 
                CompareOptions.Equal
            )
        );
    }
}
