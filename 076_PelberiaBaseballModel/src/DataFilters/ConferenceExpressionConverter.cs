/*
 * Turns a conference or division filter into a string expression. An empty filter gives an empty
 * string, and otherwise the subclass builds the match expression from the selected facets.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

internal abstract class ConferenceDivisionExpressionConverterBase<T>:IDataFilterExpressionConverter<T, DataFilterStringExpression> where T : IDataFilter
{
    public DataFilterStringExpression GetExpression(T filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter!=null, "filter");

        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    protected virtual string GetMatchExpression(T filter)
    {
        return string.Empty;
    }

}

internal sealed class ConferenceExpressionConverter : ConferenceDivisionExpressionConverterBase<ConferenceFilter>
{
    protected override string GetMatchExpression(ConferenceFilter filter)
    {
        // Collects the ids of the selected facets only; unselected facets add nothing.
        var ids = filter.AllFacets.Cast<ISelectableModel<EntityRefFilterInfo>>().
            Where(facet => facet.IsSelected).
            Select(facet => facet.Model.Id.ToId()).
            ToArray();

        // The same ids are matched against both the conference field and the division field, and
        // the two are joined with OR, because college facets carry division ids.
        var conferenceExpression = DataFilterStringExpression.Build("conference", ids);
        var divisionExpression = DataFilterStringExpression.Build("division", ids);

        return DataFilterStringExpression.Or(conferenceExpression, divisionExpression);
    }
}
