/*
 * Holds one user's shared report ids, empty by default.
 */
namespace Pelberia.Baseball.Core.Services.ReportNotificationService;

internal class SharedReportNotificationModel
{
    public string[] SharedReports { get; set; } = new string[] { };
}
