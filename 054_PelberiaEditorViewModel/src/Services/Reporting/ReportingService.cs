using Pelberia.Client.Reporting.ViewModels;
using Pelberia.Client;
using Pelberia.Client.Reporting;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Client.Reporting.Rendering;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Reporting;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Services.Reporting;

/// <summary>
/// Handles the three print events: each one builds its report, shows a preview, then saves the PDF
/// through a staged progress dialog.
/// </summary>
public class ReportingService : ServiceBase, IReportingService
{
    protected readonly BusyDispatcher Busy;

    private readonly InfrastructureBroker _infrastructureBroker;
    private readonly AppBroker _appBroker;
    private readonly BoxScoreReportDataProvider _boxScoreReportDataProvider;
    private readonly UserTagsReportDataProvider _userTagsReportDataProvider;
    private readonly ShotChartReportDataProvider _shotChartReportDataProvider;

    private readonly IEventManager _eventManager;
    private readonly IDialogService _dialogService;
    private readonly IStorageLocator _storageLocator;
    private readonly ISettings _settings;
    private readonly IFileSystemHelper _fileSystemHelper;

    public ReportingService(InfrastructureBroker infrastructureBroker, AppBroker appBroker, BusyDispatcher busy,
        BoxScoreReportDataProvider boxScoreReportDataProvider, UserTagsReportDataProvider userTagsReportDataProvider,
        ShotChartReportDataProvider shotChartReportDataProvider, IEventManager eventManager,
        IDialogService dialogService, IStorageLocator storageLocator, ISettings settings,
        IFileSystemHelper fileSystemHelper)
    {
        _infrastructureBroker = infrastructureBroker;
        _appBroker = appBroker;
        Busy = busy;
        _boxScoreReportDataProvider = boxScoreReportDataProvider;
        _userTagsReportDataProvider = userTagsReportDataProvider;
        _shotChartReportDataProvider = shotChartReportDataProvider;
        _eventManager = eventManager;
        _dialogService = dialogService;
        _storageLocator = storageLocator;
        _settings = settings;
        // Only this dependency is null-checked at construction; the others are used without
        // checks.
        _fileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
    }

    /// <summary>
    /// Subscriptions are tied to Disposables, so disposing the service stops all three print
    /// handlers.
    /// </summary>
    public void Start()
    {
        _eventManager.GetEvent<PrintBoxScoreEvent>().SubscribeAsync(PrintBoxScoreEventHandler).DisposeWith(Disposables);
        _eventManager.GetEvent<PrintUserTagsEvent>().SubscribeAsync(PrintUserTagsEventHandler).DisposeWith(Disposables);
        _eventManager.GetEvent<PrintShotChartEvent>().SubscribeAsync(PrintShotChartEventHandler).DisposeWith(Disposables);
    }

    private async Task PrintUserTagsEventHandler(PrintEditEventArgs args)
    {
        await StartPrinting(args, _userTagsReportDataProvider,
            (rg, arg) => new UserTagsDefaultReportPreviewViewModel(rg, arg, _userTagsReportDataProvider)
            { Description = "User Tags" });
    }

    private async Task PrintBoxScoreEventHandler(PrintEditEventArgs args)
    {
        await StartPrinting(args, _boxScoreReportDataProvider,
            (rg, arg) => new EditStatsDefaultReportPreviewViewModel(rg, arg, _boxScoreReportDataProvider)
            { Description = "Box Score" });
    }

    private async Task PrintShotChartEventHandler(PrintCustomDrawingEventArgs args)
    {
        await StartPrinting(args, _shotChartReportDataProvider,
            (rg, arg) => new CustomDrawingReportPreviewViewModel(rg, arg, _shotChartReportDataProvider)
            { Description = "Shot Chart" });
    }

    /// <summary>
    /// The steps run in a fixed order: the filter prompt, then loading the data, then preview and
    /// save. A cancel or failure at any step ends the print quietly.
    /// </summary>
    private async Task StartPrinting<T>(T arg, IReportDataProvider<T> reportDataProvider, Func<IReportComposerBase, T, ReportPreviewViewModel> createReportPreviewMethod)
        where T : PrintEventArgs
    {
        // Only edit-based prints can carry filtered tags, so shot chart prints skip the
        // confirmation prompt.
        if (arg is PrintEditEventArgs editArgs && !await CheckShouldPrintFilteredReport(editArgs))
            return;

        var report = await GetReportData(arg, reportDataProvider);
        // A null report means loading failed and the user was already told, so nothing more is
        // shown.
        if (report == null)
            return;
        await PrintReport(arg, createReportPreviewMethod, report);
    }

    /// <summary>
    /// Errors are caught inside the busy scope so the busy indicator always clears. The caller only
    /// sees null.
    /// </summary>
    private async Task<IReportComposerBase?> GetReportData<T>(T arg, IReportDataProvider<T> reportDataProvider) where T : PrintEventArgs
    {
        IReportComposerBase? report = null;
        await Busy.Run(async _ =>
        {
            try
            {
                report = await reportDataProvider.GetReport(arg, addTeamRosterAttributes: false);
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Print error");
                _dialogService.MessageBox(Strings.PelberiaEditorErrorTitle, Strings.GenerateReportErrorMessage);
            }
        }, Strings.LoadingEdit);
        return report;
    }

    private async Task PrintReport<T>(T arg, Func<IReportComposerBase, T, ReportPreviewViewModel> createReportPreviewMethod, IReportComposerBase report)
        where T : PrintEventArgs
    {
        await Busy.Run(async _ =>
        {
            try
            {
                // The preview view model is disposed when the busy callback ends, after the PDF
                // stages have run.
                using var reportPreviewViewModel = createReportPreviewMethod.Invoke(report, arg);

                // The stored paper choices are applied before the preview opens, so the dialog
                // starts with the last used size and layout.
                TryGetDefaultPaperProperties(reportPreviewViewModel);

                var result = await _dialogService.PreviewReport(reportPreviewViewModel);
                // Explicit false means the preview was declined. Null or true both go on to the
                // save dialog.
                if (result == false)
                    return;

                string defaultFolder = GetDefaultFolder();
                // The suggested name is made valid first and then made unique within the default
                // folder, so the dialog does not propose overwriting an existing file.
                var fileName = _fileSystemHelper.GetUniqueFileName(defaultFolder,
                    _fileSystemHelper.GetValidFileName(reportPreviewViewModel.ReportComposer.GetFileName()));

                var saveResult = await _dialogService.SaveFileDialogAsync("PDF Document(*.pdf)|*.pdf",
                    Path.GetFileName(fileName),
                    Path.GetDirectoryName(fileName));

                // A null result means the save dialog was cancelled. No settings are saved in that
                // case.
                if (saveResult == null)
                    return;

                // Folder and paper settings are stored only once a save target has been chosen,
                // and before the PDF is generated. A generation failure therefore still keeps
                // them.
                await new StageRunner(_infrastructureBroker.DialogService, () => new ProgressDialogViewModel(_infrastructureBroker, _appBroker))
                {
                    Stages =
                    [
                        new SyncStage(0, "Preparing...", () => SaveDefaultFolder(saveResult.DirectoryName)),
                        new SyncStage(25, "Preparing...", () => SaveDefaultPaperProperties(reportPreviewViewModel)),
                        new SyncStage(50, "Generating...", () =>
                        {
                            var previewRenderer = new ReportRendererPdf(reportPreviewViewModel.ReportComposer);
                            previewRenderer.Generate(saveResult.FullName);
                        })
                    ],
                    Title = $"Printing {saveResult.Name}",
                    OpenFolderPath = saveResult.DirectoryName,
                    CompleteMessage = "PDF is available.",
                    FailedMessage = "Unable to generate PDF.",
                    StageDelay = TimeSpan.FromMilliseconds(50)
                }.Run();
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Print error");
                await _dialogService.MessageBoxAsync(Strings.PelberiaEditorErrorTitle, Strings.GenerateReportErrorMessage);
            }
        }, "Printing...", false);
    }

    private async Task<bool> CheckShouldPrintFilteredReport(PrintEditEventArgs arg)
    {
        if (arg.Edits.Any(e => e.FilteredTags is { Count: > 0 }))
        {
            string[] buttons = ["OK", "Cancel"];
            int? result = await _dialogService.MessageBoxAsync(Strings.PrintingHeader, Strings.PrintingWithFiltersMessage, buttons);
            // A dismissed dialog (null) counts as OK. Only an explicit Cancel stops printing.
            if (result != null && buttons[result.Value] == "Cancel")
            {
                return false;
            }
        }
        return true;
    }

    private void TryGetDefaultPaperProperties(ReportPreviewViewModel reportPreviewViewModel)
    {
        if (_settings.TryGetValue(global::Pelberia.Editor.Model.Constants.Storage.ConfigurationDefaultPrintPaperSize, out string storedPaperSize))
        {
            // A stored paper name that the preview no longer offers is ignored, and the preview
            // keeps its own default.
            var paperSize = reportPreviewViewModel.PaperSizes.FirstOrDefault(ps => ps.Name == storedPaperSize);
            if (paperSize != null)
            {
                reportPreviewViewModel.SelectedPaperSize = paperSize;
            }
        }

        if (_settings.TryGetValue(global::Pelberia.Editor.Model.Constants.Storage.ConfigurationDefaultPrintPaperLayout, out PaperLayout paperLayout))
        {
            reportPreviewViewModel.SelectedPaperLayout = paperLayout;
        }
    }

    private void SaveDefaultPaperProperties(ReportPreviewViewModel reportPreviewViewModel)
    {
        // This assumes a paper size is selected when saving; a null selection would throw inside
        // the progress stage.
        _settings.Set(global::Pelberia.Editor.Model.Constants.Storage.ConfigurationDefaultPrintPaperSize, reportPreviewViewModel.SelectedPaperSize!.Name);
        _settings.Set(global::Pelberia.Editor.Model.Constants.Storage.ConfigurationDefaultPrintPaperLayout, reportPreviewViewModel.SelectedPaperLayout);
    }

    private string GetDefaultFolder()
    {
        // A remembered folder that has since been deleted falls back to My Documents.
        if (_settings.TryGetValue(global::Pelberia.Editor.Model.Constants.Storage.ConfigurationDefaultPrintFolder, out string folder) && Directory.Exists(folder))
        {
            return folder;
        }
        return _storageLocator.GetMyDocuments();
    }

    private void SaveDefaultFolder(string folder)
    {
        _settings.Set(global::Pelberia.Editor.Model.Constants.Storage.ConfigurationDefaultPrintFolder, folder);
    }
}
