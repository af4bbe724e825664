/*
 * Fetches a detailed report for one report row. A subclass supplies the grouping it accepts and a
 * filter that narrows the data to that row. GetReportDetails rejects rows of any other grouping.
 * It then adds the row filter to the currently active filters, has the facade's expression factory
 * build a payload for the row's expression, and passes that payload to the facade's report
 * provider.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

public abstract class ReportDetailsProvider : IReportDetailsProvider
{
    private readonly IReportProviderFacade _reportProviderFacade;

    protected ReportDetailsProvider(IReportProviderFacade reportProviderFacade, ExpressionGrouping supportedGrouping)
    {
        _reportProviderFacade = reportProviderFacade;
        SupportedGrouping = supportedGrouping;
    }

    protected ExpressionGrouping SupportedGrouping { get; }

    /// <summary>
    /// Subclasses may widen or tighten this check. The default accepts a row only when its
    /// expression grouping equals the one given to the constructor.
    /// </summary>
    protected virtual bool IsValidRequest(IReportRow reportRow)
    {
        return reportRow.Expression.Grouping == SupportedGrouping;
    }

    public Task<TaggingReport> GetReportDetails(IReportRow reportRow, CancellationToken token, string additionalGrouping = null)
    {
        if (!IsValidRequest(reportRow))
        {
            throw new NotSupportedException($"{reportRow.Expression.Grouping} grouping is not supported.");
        }

        ICompositeFilter compositeFilter = _reportProviderFacade.CompositeFilter;
        // The team filter is handed to the subclass so that the row filter can take the team into
        // account.
        TeamFilter teamFilter = compositeFilter.GetChildFilter<TeamFilter>();

        // Union appends the row-specific filter to the active filters and drops any entry equal to
        // one already present.
        CompositeDataFilter filter = new CompositeDataFilter(
            compositeFilter.GetActiveAndCurrentlyAvailableFilters().Union(new [] { GetRowSpecificFilter(reportRow, teamFilter)}), true);

        var reportPayload = _reportProviderFacade.ReportExpressionsFactory.BuildReportPayload(
            new TagPlaceholder[]{reportRow.Expression},
            filter,
            additionalGrouping);

        return _reportProviderFacade.ReportProvider.GetReport(reportPayload, false, token);
    }

    /// <summary>
    /// Returns the filter that limits the report to the data behind this row.
    /// </summary>
    protected abstract IDataFilter GetRowSpecificFilter(IReportRow reportRow, TeamFilter teamFilter);
}
