/*
 * Turns a game start-date filter into a date expression, mirroring the end-date converter. An
 * empty filter yields an empty expression; otherwise the first selected date is emitted as a
 * greater-or-equal match.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using System.Reactive.Linq;
using ModelContract = System.ModelContract;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class GameStartDateExpressionConverter : IDataFilterExpressionConverter<GameStartDateFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(GameStartDateFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null);

        return (DataFilterStringExpression)(filter!.IsEmpty ? string.Empty : GetMatchExpression(filter));
    }

    private static string GetMatchExpression(GameStartDateFilter filter)
    {
        var facet = filter.AllFacets.Cast<ISelectableModel<DateTime>>()
                                     .FirstOrDefault(facet => facet.IsSelected);

        // Only the date part is written, as yyyy-MM-dd, so games on that day and after match. If
        // no facet is selected the result is empty.
        return facet is not null ? DataFilterStringExpression.Build("date", facet.Model.ToString("yyyy-MM-dd"), CompareOptions.GreaterOrEqual) : string.Empty;
    }
}
