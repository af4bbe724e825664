/*
 * Asynchronously creates each of the eight placeholders of the extended play types report,
 * matching the names in CustomReportConstants.ReportsPlayTypesExtended.
 */
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public interface IPlayTypesExtendedTagsPlaceholderFactory
{
    Task<TagPlaceholder> CreateIsolationIncludingPasses();
    Task<TagPlaceholder> CreatePostUpsIncludingPasses();
    Task<TagPlaceholder> CreateISODefenseCommits();
    Task<TagPlaceholder> CreatePAndRBHDefenseCommits();
    Task<TagPlaceholder> CreatePostUpDefenseCommits();
    Task<TagPlaceholder> CreatePAndRBHTraps();
    Task<TagPlaceholder> CreatePostUpHardDouble();
    Task<TagPlaceholder> CreatePickAndRollIncludingPasses();
}
