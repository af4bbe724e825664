/*
 * Builds the single placeholder for the Lineups report: a query-string filter on iid, wrapped by
 * the placeholder factory and grouped by game.
 */
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Generic;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class LineupsPlaceholderFactory : ILineupsPlaceholderFactory
{
    private readonly IPlaceholderFactory _placeholderFactory;

    public LineupsPlaceholderFactory(IPlaceholderFactory placeholderFactory)
    {
        _placeholderFactory = placeholderFactory;
    }

    public TagPlaceholder CreateOverallLineups()
    {
        // The expression "iid gt 0" keeps only rows whose iid is above zero.
        var filter = new QueryStringFilter("iid gt 0", true);

        var placeholder = _placeholderFactory.GetTagPlaceholder("Lineups", filter);
        // Grouping is assigned after the factory returns, so this tag is grouped per game.
        placeholder.Grouping = ExpressionGrouping.Game;

        return placeholder;
    }
}
