/*
 * Declares the public contract for opening app-level modal dialogs, each returning a task that
 * finishes when its dialog closes or completes with the value the dialog produces.
 */
using TelvaRia.Core.ViewModels.Tags;
using System.Threading.Tasks;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Printing;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Core.Services.Modals;

/// <summary>
/// Represent an abstraction the shows modal windows in app, and no the specific screen ones in the content area
/// </summary>
public interface IAppModalsService
{
    /// <summary>
    /// Tasks with a result carry the dialog's outcome, such as the chosen reset mode or the loaded
    /// state.
    /// </summary>
    Task<VideoEditorParams> OpenVideoEditorParamsModal();
    Task OpenTagsByGames();
    Task OpenGamesGroups(CustomerTagArgs args);
    Task OpenSingleGameTags(GameArgs args);
    Task OpenReportRowEdit(ReportRowArgs editArgs);
    /// <summary>
    /// Takes the state to save as input and yields nothing back.
    /// </summary>
    Task OpenSaveState(ApplicationState state);
    Task<ResetMode> OpenResetState();
    Task<ApplicationState> OpenLoadState();
    Task<LabelsEditArgs> OpenEditLabels(ApplicationStateInfo stateInfo);
    Task<GamesComparisonFilter> OpenGamesComparison();
    Task OpenPrintTagReportToPdf(TagReportPdfArgs pdfContext);
    Task OpenPrintMultigameToPdf(MultigamePdfArgs pdfContext);
    Task OpenAppSettings();
}
