/*
 * Builds the batting-order expression from the integer models of the selected facets, passed as
 * one array under the "batterorder" keyword. A facet that is not ISelectableModel<int> makes Cast
 * throw during enumeration.
 */
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BattingOrderExpressionConverter : IDataFilterExpressionConverter<BattingOrderFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(BattingOrderFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");

        var facets = filter.AllFacets.Cast<ISelectableModel<int>>().Where(f => f.IsSelected).Select(f => f.Model).ToArray();
        var expression = DataFilterStringExpression.Build("batterorder", facets);
        return expression;
    }
}
