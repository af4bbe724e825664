/*
 * Converts a BIP hardness filter into a string expression. It joins two terms with And: a
 * lastpitch term that must equal true, and a hardsoft term built from the integer values of the
 * selected hit qualities.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using static Pelberia.Baseball.Model.DataFilters.Expressions.CompareOptions;
using static Pelberia.Baseball.Model.DataFilters.Expressions.DataFilterStringExpression;
using static System.ModelContract;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BipHardnessExpressionConverter : IDataFilterExpressionConverter<BipHardnessFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(BipHardnessFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        RequiresArgumentNotNull(filter != null, nameof(filter));
        
        var hitternotsquare = GetPitchPropertiesExpression();
        var properties = GetNonPitchPropertiesExpression(filter);
        
        return And(hitternotsquare, properties);
    }

    private static string GetNonPitchPropertiesExpression(BipHardnessFilter filter)
    {
        // Reads every facet and keeps the HitQuality models of the selected ones. If none are
        // selected, Build receives an empty array.
        var selectedValues = filter.AllFacets
            .Cast<ISelectableModel<HitQuality>>()
            .Where(facet => facet.IsSelected)
            .Select(facet => facet.Model);
        return Build("hardsoft", [.. selectedValues.Cast<int>()]);
    }

    private static string GetPitchPropertiesExpression() => Build("lastpitch", "true", Equal);
}
