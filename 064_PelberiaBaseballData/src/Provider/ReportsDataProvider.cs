/*
 * Forwards every report operation to a single web provider, wrapping commands in ExecuteOnlineOnly
 * and reads in QueryOnlineOnly, so no local provider or store takes part. Reports are handled as
 * AppStorage values, and both delete and update come in a single-item form and a many-item form.
 */
using LanvaLix.Config;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class ReportsDataProvider : OfflineSupportDataProviderBase, IReportDataProvider
{
    /// <summary>
    /// This is the only provider the class holds; the base constructor is given just the context,
    /// not a web and a local provider.
    /// </summary>
    private readonly IReportDataProvider _webProvider;
    internal ReportsDataProvider(IOfflineSupportDataProviderContext context,
        IReportDataProvider webProvider) : base(context)
    {
        _webProvider = webProvider;
    }

    public Task Create(AppStorage report, CancellationToken cancellation = default) => ExecuteOnlineOnly(() => _webProvider.Create(report, cancellation));

    public Task Delete(string reportId, CancellationToken cancellation = default) => ExecuteOnlineOnly(() => _webProvider.Delete(reportId, cancellation));

    public Task Delete(IEnumerable<string> reportIds, CancellationToken cancellation = default) => ExecuteOnlineOnly(() => _webProvider.Delete(reportIds, cancellation));

    /// <summary>
    /// Reads pass the cancellation token both to the web call and to QueryOnlineOnly itself.
    /// </summary>
    public Task<AppStorage> Load(string reportId, CancellationToken cancellation = default) => 
        QueryOnlineOnly(() => _webProvider.Load(reportId, cancellation), cancellation);

    /// <summary>
    /// The application id, user id and resource name are forwarded unchanged as the lookup keys.
    /// </summary>
    public Task<IEnumerable<AppStorage>> LoadUserReports(LanvaLix.Config.ApplicationId clientId,
        string userId, 
        string resourceName,
        CancellationToken cancellation = default) =>
        QueryOnlineOnly(() => _webProvider.LoadUserReports(clientId, userId, resourceName, cancellation), cancellation);

    public Task Update(AppStorage report, CancellationToken cancellation = default) => ExecuteOnlineOnly(() => _webProvider.Update(report, cancellation));
    public Task Update(IEnumerable<AppStorage> reports,CancellationToken cancellation = default) => ExecuteOnlineOnly(() => _webProvider.Update(reports, cancellation));
}
