using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Config;
using ApplicationId = LanvaLix.Config.ApplicationId;

namespace Pelberia.Baseball.Data.Provider.Web;

/// <summary>
/// Provides data retrieval and persistence from the web services
/// </summary>
internal class WebReportsDataProvider : WebDataProviderBase, IReportDataProvider
{
    #region Constructor

    internal WebReportsDataProvider(ISynergyClient webClient) : base(webClient) { }

    #endregion

    #region IReportDataProvider Implementation

    /// <summary>
    /// Retrieves a collection of reports by the user
    /// </summary>
    /// <param name="clientId">The customer id of the client data partition</param>
    /// <param name="userId">The id of the user to report for</param>
    /// <param name="resourceName">The name of the resource to retrieve e.g. processor - alert_config, log_config etc</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    /// <returns>The report data set</returns>
    public Task<IEnumerable<AppStorage>> LoadUserReports(ApplicationId clientId, string userId, string resourceName, CancellationToken cancellation = default)
    {
        // Paging here passes both skip and take from GetAll, unlike the practice providers, which
        // pass only skip.
        return _webClient.GetAll(o => _webClient.Config.ApplicationStorage.GetUserData(clientId, userId, resourceName, o.Skip, o.Take, cancellation));
    }

    /// <summary>
    /// Loads a report
    /// </summary>
    /// <param name="reportId">The id of the report to load</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public async Task<AppStorage> Load(string reportId, CancellationToken cancellation = default)
    {
        // A 404 becomes null, so a missing report loads as null instead of throwing.
        var response = await _webClient.Config.ApplicationStorage.Get(reportId, cancellation).NullOn404();
        return response?.Result;
    }

    /// <summary>
    /// Deletes a report
    /// </summary>
    /// <param name="reportId">The report id to delete</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public Task Delete(string reportId, CancellationToken cancellation = default) => _webClient.Config.ApplicationStorage.Delete(reportId, cancellation);

    /// <summary>
    /// Delete a set of reports
    /// </summary>
    /// <param name="reportIds">The collection of Report Ids to delete</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public Task Delete(IEnumerable<string> reportIds, CancellationToken cancellation = default)
    {
        // Empty input completes without a request.
        if (reportIds.IsEmpty())
            return Task.CompletedTask;

        return _webClient.Config.ApplicationStorage.Delete(reportIds, cancellation);
    }

    /// <summary>
    /// Creates a report
    /// </summary>
    /// <param name="report">The report to create</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public async Task Create(AppStorage report, CancellationToken cancellation = default)
    {
        // A 404 on create becomes null, leaving the report's Id set to null.
        var response = await _webClient.Config.ApplicationStorage.Create(report, cancellation).NullOn404();
        // The server-assigned id is written back onto the caller's report, so the same object can
        // be updated or deleted later.
        report.Id = response?.Result;
    }

    /// <summary>
    /// Updates a report
    /// </summary>
    /// <param name="report">The report to update</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public Task Update(AppStorage report, CancellationToken cancellation = default) => _webClient.Config.ApplicationStorage.Update(report, cancellation);

    /// <summary>
    /// Updates a set of reports
    /// </summary>
    /// <param name="reports">The collection of Reports to update</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public Task Update(IEnumerable<AppStorage> reports, CancellationToken cancellation = default)
    {
        // Empty input completes without a request.
        if (reports.IsEmpty())
            return Task.CompletedTask;

        return _webClient.Config.ApplicationStorage.Update(reports,cancellation);
    }

    #endregion
}
