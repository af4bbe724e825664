/*
 * Turns a labels filter into a string expression keyed "label", built from the ids of the label
 * facets that are currently selected.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters
{
    internal sealed class LabelsExpressionConverter : IDataFilterExpressionConverter<LabelsFilter, DataFilterStringExpression>
    {
        public DataFilterStringExpression GetExpression(LabelsFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            // Ids follow facet order, and with nothing selected an empty array is passed to
            // `Build`.
            string[] values = [.. filter.AllFacets.Cast<ISelectableModel<EntityRefFilterInfo>>().Where(facet => facet.IsSelected).Select(facet => facet.Model.Id.ToId())];
            return (DataFilterStringExpression)DataFilterStringExpression.Build("label", values);
        }
    }
}
