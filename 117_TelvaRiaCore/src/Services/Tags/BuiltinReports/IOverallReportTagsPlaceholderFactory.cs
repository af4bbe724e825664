/*
 * Asynchronously creates each of the nine placeholders of the overall report.
 */
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public interface IOverallReportTagsPlaceholderFactory
{
    /// <summary>
    /// The default name is a compile-time constant, so a caller that omits it gets the value that
    /// was current when that caller was compiled.
    /// </summary>
    Task<TagPlaceholder> CreateOverallOffense(string placeholderName = CustomReportConstants.ReportsOverall.OverallOffense);
    Task<TagPlaceholder> CreateTransition();
    Task<TagPlaceholder> CreateOverallHalfCourt();
    Task<TagPlaceholder> CreateOutOfBoundsEnd();
    Task<TagPlaceholder> CreateOutOfBoundsSide();
    Task<TagPlaceholder> CreateAgainstMan();
    Task<TagPlaceholder> CreateAgainstZone();
    Task<TagPlaceholder> CreatePressOffense();
    Task<TagPlaceholder> CreateAfterTimeOut();
}
