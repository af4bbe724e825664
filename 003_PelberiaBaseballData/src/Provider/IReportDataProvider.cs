/*
 * Declares asynchronous loading, creation, update and deletion of reports stored as AppStorage,
 * and every member takes a cancellation token.
 */
using LanvaLix.Config;
using ApplicationId = LanvaLix.Config.ApplicationId;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IReportDataProvider
    {
        Task<IEnumerable<AppStorage>> LoadUserReports(ApplicationId clientId, string userId, string resourceName, CancellationToken cancellation = default);

        Task<AppStorage> Load(string reportId, CancellationToken cancellation = default);

        Task Delete(string reportId, CancellationToken cancellation = default);

        /// <summary>
        /// Delete and Update each have a single-report overload and a batch overload, while Create
        /// takes only one report.
        /// </summary>
        Task Delete(IEnumerable<string> reportIds, CancellationToken cancellation = default);

        Task Create(AppStorage report, CancellationToken cancellation = default);

        Task Update(AppStorage report, CancellationToken cancellation = default);

        Task Update(IEnumerable<AppStorage> reports, CancellationToken cancellation = default);
    }
}
