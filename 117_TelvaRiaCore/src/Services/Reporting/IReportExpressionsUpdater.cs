/*
 * Refreshes the reports of a collection of tag placeholders asynchronously; the cancellation token
 * is optional.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Reporting;

public interface IReportExpressionsUpdater
{
    Task RefreshTagReports(IReadOnlyCollection<TagPlaceholder> reportExpressions, CancellationToken cancellationToken = default);
}
