/*
 * Creates the "Games" placeholder. Its filter is "iid gt 0", and its grouping is switched to
 * GameIdCount after GetTagPlaceholder returns, so the tag counts games rather than using the
 * grouping the factory assigned.
 */
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Generic;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class GamesPlaceholderFactory : IGamesPlaceholderFactory
{
    private readonly IPlaceholderFactory _placeholderFactory;

    public GamesPlaceholderFactory(
        IPlaceholderFactory placeholderFactory)
    {
        _placeholderFactory = placeholderFactory;
    }

    public TagPlaceholder CreateOverallGames()
    {
        var overallGamesFilter = new QueryStringFilter("iid gt 0", true);
        var overallGamesPlaceholder = _placeholderFactory.GetTagPlaceholder("Games", overallGamesFilter);
        overallGamesPlaceholder.Grouping = ExpressionGrouping.GameIdCount;
        return overallGamesPlaceholder;
    }
}
