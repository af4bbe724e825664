/*
 * Converts a games filter into a game clause that lists the ids of the selected, visible games. It
 * returns the shared Empty expression when the filter is empty.
 */
using System.Linq;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.Games;
using TelvaRia.Model.Utils;

namespace TelvaRia.Model.DataFilters.Games;

public sealed class GamesFilterExpressionConverter<TFilter> : DataFilterExpressionConverter<TFilter, DataFilterStringExpression> where TFilter : IGamesFilter
{
    public override DataFilterStringExpression GetExpression(TFilter filter)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

        if (filter.IsEmpty)
        {
            return DataFilterStringExpression.Empty;
        }

        uint[] ids = filter.GetSelectedAndVisibleValues().Select(facet => facet.Game.Id.Iid).ToArray();
        // One id gives "game eq 12"; two give "game in [12,40]".
        return DataFilterStringExpression.Build("game", ids);
    }
}
