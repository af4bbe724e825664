/*
 * Builds a division filter's string expression from the ids of its selected facets.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class DivisionExpressionConverter:ConferenceDivisionExpressionConverterBase<DivisionFilter>
{
    protected override string GetMatchExpression(DivisionFilter filter)
    {
        var ids = filter.AllFacets.Cast<ISelectableModel<EntityRefFilterInfo>>()
            .Where(facet => facet.IsSelected)
            .Select(facet => facet.Model.Id.ToId())
            .ToArray();

        // The ids are tested against both the conference field and the division field, joined with
        // OR, in the same way as the conference converter.
        var conferenceExpression = DataFilterStringExpression.Build("conference", ids);
        var divisionExpression = DataFilterStringExpression.Build("division", ids);

        return DataFilterStringExpression.Or(conferenceExpression, divisionExpression);
    }
}
