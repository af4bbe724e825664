/*
 * Saved-report notification contract. It loads reports, marks a report id as known, and publishes
 * the new-report count and the known ids as observables.
 */
using Pelberia.Baseball.Model.Persistance;

namespace Pelberia.Baseball.Core.Services.ReportNotificationService;

public interface IReportNotificationService
{
	IObservable<int> NewReportsCountObservable { get; }
	void UpdateKnownReport(string reportId);
	/// <summary>
	/// All three arguments are optional; by default the load is not in the background and the badge
	/// count is not updated.
	/// </summary>
	Task<IEnumerable<Report>> LoadReportsAsync(
		bool isInBackground = false,
		bool updateBadgeReportsCount = false,
		CancellationToken cancellationToken = default);
	IObservable<string[]> KnownReportIdsObservable { get; }
}
