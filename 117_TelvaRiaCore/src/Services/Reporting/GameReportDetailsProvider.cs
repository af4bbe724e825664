using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Generic;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

/// <summary>
/// Details of a row grouped by game: the row's report narrowed to its game.
/// </summary>
public class GameReportDetailsProvider : ReportDetailsProvider
{
    public GameReportDetailsProvider(IReportProviderFacade reportProviderFacade)
        : base(reportProviderFacade, ExpressionGrouping.Game)
    {
    }

    protected override IDataFilter GetRowSpecificFilter(IReportRow reportRow, TeamFilter teamFilter) =>
        RowFilter.Create($"Game {reportRow.GameId}", DataFilterStringExpression.Build("game", reportRow.GameId));
}

/// <summary>
/// Details of a row grouped by lineup: the row's report narrowed to its lineup, on the team
/// filter's side.
/// </summary>
public class LineupReportDetailsProvider : ReportDetailsProvider
{
    public LineupReportDetailsProvider(IReportProviderFacade reportProviderFacade)
        : base(reportProviderFacade, ExpressionGrouping.Lineup)
    {
    }

    protected override IDataFilter GetRowSpecificFilter(IReportRow reportRow, TeamFilter teamFilter) =>
        RowFilter.Create($"Lineup {reportRow.LineupId}",
            DataFilterStringExpression.Build(ExpressionGrouping.Lineup.ToColumnName(teamFilter.Defensive), reportRow.LineupId));
}

internal static class RowFilter
{
    /// <summary>A server filter over the given query string.</summary>
    public static IDataFilter Create(string summary, string filterString)
    {
        var filter = new GenericFilter();
        filter.Load(new DataFiltersSelectionState
        {
            Generic = new GenericFilterSelectionState { Summary = summary, FilterString = filterString }
        });
        return filter;
    }
}
