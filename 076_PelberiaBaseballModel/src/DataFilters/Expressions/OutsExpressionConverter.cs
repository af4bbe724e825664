/*
 * Converts an OutsFilter into a "prevouts" expression built from its selected out counts.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class OutsExpressionConverter : IDataFilterExpressionConverter<OutsFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(OutsFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");
        // The integer model of each selected facet is passed on in facet order. There is no
        // IsEmpty short-circuit here, so Build alone decides the result when nothing is selected.
        return (DataFilterStringExpression)DataFilterStringExpression.Build<int>("prevouts", filter.AllFacets.Cast<ISelectableModel<int>>().Where((ISelectableModel<int> f) => f.IsSelected)
            .Select((ISelectableModel<int> f) => f.Model)
            .ToArray());
    }
}
