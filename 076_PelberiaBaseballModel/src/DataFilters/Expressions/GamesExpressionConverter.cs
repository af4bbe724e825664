/*
 * Builds a "game" expression from the ids of the games selected in a GamesFilter.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class GamesExpressionConverter : IDataFilterExpressionConverter<GamesFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(GamesFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");
        // There is no IsEmpty check here: with no selected games the empty id array goes straight
        // to Build, and the ids keep facet order.
        var sequence = (from f in filter.AllFacets.Cast<ISelectableModel<IMultiGameGame>>()
            where f.IsSelected
            select f.Model.Id.ToId()).ToArray();
        return (DataFilterStringExpression)DataFilterStringExpression.Build<string>("game", sequence);
    }
}
