/*
 * Asynchronously creates each of the eleven placeholders of the play types summary report,
 * matching CustomReportConstants.ReportsPlayTypesSummary.
 */
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public interface IPlayTypesOverallPlaceholderFactory
{
    Task<TagPlaceholder> CreatePandRBallHandler();
    Task<TagPlaceholder> CreateSpotUp();
    Task<TagPlaceholder> CreateTransition();
    Task<TagPlaceholder> CreateOffensiveRebounds();
    Task<TagPlaceholder> CreatePAndRRollMan();
    Task<TagPlaceholder> CreateOffScreen();
    Task<TagPlaceholder> CreateHandOff();
    Task<TagPlaceholder> CreateCut();
    Task<TagPlaceholder> CreateMiscellaneous();
    Task<TagPlaceholder> CreatePostUp();
    Task<TagPlaceholder> CreateIsolation();
}
