/*
 * Declares the public contract for opening dialogs and an internal one that exposes the dialogs to
 * display. AppModalsService implements both, so callers ask for a dialog through the first while
 * code within the assembly subscribes through the second to render each view model.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters.Games;
using TelvaRia.Core.ViewModels.Printing;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Persistance;
using Pelberia.Common;

namespace TelvaRia.Core.Services.Modals
{
    /// <summary>
    /// Defines a service responsible for managing and requesting modal dialogs within the application.
    /// </summary>
    public interface IAppModalsService
    {
        /// <summary>
        /// Opens the modal dialog for editing video editor parameters and returns the modified parameters asynchronously.
        /// </summary>
        Task<VideoEditorParams> OpenVideoEditorParamsModal();

        /// <summary>
        /// Completes when the PDF dialog closes; nothing is returned to the caller.
        /// </summary>
        Task OpenPrintTagReportToPdf(TagReportPdfArgs pdfContext);

        Task OpenPrintMultigameToPdf(MultigamePdfArgs pdfContext);

        Task OpenTagsByGames();

        Task OpenGamesGroups(CustomerTagArgs args);

        Task OpenSingleGameTags(GameArgs args);

        Task OpenReportRowEdit(ReportRowArgs editArgs);

        Task OpenSaveState(ApplicationState state);

        /// <summary>
        /// Methods returning Task of a value complete with the dialog's result rather than only
        /// signalling that it closed.
        /// </summary>
        Task<ResetMode> OpenResetState();

        Task<ApplicationState> OpenLoadState();

        Task<LabelsEditArgs> OpenEditLabels(ApplicationStateInfo stateInfo);

        Task<GamesComparisonFilter> OpenGamesComparison();

        Task OpenAppSettings();
    }

    internal interface IAppModalsServiceInternal
    {
        /// <summary>
        /// Emits one view model per opened dialog, delivered on the main-thread scheduler.
        /// </summary>
        IObservable<IModalViewModelBase> ShowModalView { get; }
    }
}
