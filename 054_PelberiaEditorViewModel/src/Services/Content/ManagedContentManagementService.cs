/*
 * Handles the editor's import, export and open requests raised through the event manager. Browse
 * handlers pick a file with the dialog service and remember its folder, then pass the path to the
 * matching import step, which runs under the busy dispatcher and turns failures into log entries
 * and message boxes. Export shows an options dialog and, once it is accepted, holds a text overlay
 * provider for the edit while the result type routes to a folder, CSV or edit-file export. Each
 * route gathers items from the collector, publishes them on ExportObservable and hands them to an
 * export media dialog. Copy and append requests pass through auto-titling first, and open requests
 * either focus an edit that is already present or raise an open event.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Security.Authentication;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Services.Content.Import;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Content.Export;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using LanvaLix.Assets;
using LanvaLix.Editor;
using Pelberia.Data.Utils;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.ViewModel.Services.Content;

public class ManagedContentManagementService : ContentManagementService
{
    /// <summary>
    /// Shared title for every message box raised by the XML import path, both from the pre-check
    /// and from the import itself.
    /// </summary>
    private const string ImportXmlErrorTitle = "Synergy Editor - Import XML Error";
    /// <summary>
    /// Sent with MessageContentFormat.Markdown, so the bracketed part renders as a link rather than
    /// as literal text.
    /// </summary>
    private const string ImportXmlNoVideosMessage = "Before importing an XML file, add video to this Timeline.\n\n" +
                                                    "[Watch how](https://youtu.be/34IdQjMMAgc)";

    private readonly IDialogService _dialogService;
    private readonly InfrastructureBroker _infrastructureBroker;
    private readonly AppBroker _appBroker;
    private readonly ContextBroker _contextBroker;
    private readonly IContentExportService _contentExportService;
    private readonly IContentImportService _contentImportService;
    private readonly IBulkTextOverlayService _bulkTextOverlayService;
    private readonly IScopeAccessProvider _scopeAccessProvider;
    private readonly ICondensePlaybackHandlerNoContent _condensePlaybackHandler;
    private readonly IFileSystemHelper _fileSystemHelper;
    private readonly IAutoTitleService _autoTitleService;
    private readonly IJobProgressManager _jobProgressManager;
    private readonly ILastUsedPathsService _lastUsedPathsService;
    private readonly TaggingViewModel _taggingViewModel;
    private readonly IBralavanXmlImportService _bralavanXmlImportService;
    private readonly ITagsInfoProvider _tagsInfoProvider;
    private readonly IExportFolderProvider _exportFolderProvider;
    private readonly ISettings _settings;

    protected IApplication Application { get; }

    /// <summary>
    /// Read-only view of the subject below: subscribers see an ExportAction for every folder, CSV
    /// and edit-file export, emitted just before the export media dialog starts its work.
    /// </summary>
    internal IObservable<ExportAction> ExportObservable => _exportObservable;
    private readonly Subject<ExportAction> _exportObservable = new Subject<ExportAction>();



    public ManagedContentManagementService(InfrastructureBroker infrastructureBroker, AppBroker appBroker, ContextBroker contextBroker, DataBroker dataBroker, IMediaPlayerStateProvider playbackState, BusyDispatcher busy, IContentManagementUserInteraction userInteraction, IEditMediaUploader editMediaUploader, IAccessTokenRefresher accessTokenRefresher, IAppConfigurationService appConfigService, IStorageLocator storageLocator, IContentImportService contentImportService, IContentExportService contentExportService, ISportsContentAdapterFactory sportsContentAdapterFactory, IBulkTextOverlayService bulkTextOverlayService, IScopeAccessProvider scopeAccessProvider, ICondensePlaybackHandlerNoContent condensePlaybackHandler, ISelectedFolderService selectedFolderService, IEditRelatedDataHelper editRelatedDataHelper, IFileSystemHelper fileSystemHelper, IAutoTitleService autoTitleService, IJobProgressManager jobProgressManager, ILastUsedPathsService lastUsedPathsService, TaggingViewModel taggingViewModel, IBralavanXmlImportService bralavanXmlImportService, ITagsInfoProvider tagsInfoProvider, IExportFolderProvider exportFolderProvider, ISettings settings) :
        base(infrastructureBroker.EventManager, playbackState, busy, userInteraction, editMediaUploader,
            dataBroker.DataProvider, dataBroker.DataAggregator, contextBroker.UserContext, accessTokenRefresher, 
            appConfigService, contentImportService, infrastructureBroker.MvvmManager, contextBroker.OptionsProvider,
            contextBroker.UserConfigurationService, storageLocator, appBroker.Dispatcher, sportsContentAdapterFactory,
            selectedFolderService, dataBroker.Online, editRelatedDataHelper)
    {
        _dialogService = infrastructureBroker.DialogService;
        _infrastructureBroker = infrastructureBroker;
        _appBroker = appBroker;
        _contextBroker = contextBroker;
        _contentExportService = contentExportService;
        _contentImportService = contentImportService;
        Application = appBroker.Application;
        _bulkTextOverlayService = bulkTextOverlayService;
        _scopeAccessProvider = scopeAccessProvider;
        _condensePlaybackHandler = condensePlaybackHandler;
        // Only this dependency is checked for null here, so a missing file system helper fails at
        // construction rather than later inside the export dialog.
        _fileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
        _autoTitleService = autoTitleService;
        _jobProgressManager = jobProgressManager;
        _lastUsedPathsService = lastUsedPathsService;
        _taggingViewModel = taggingViewModel;
        _bralavanXmlImportService = bralavanXmlImportService;
        _tagsInfoProvider = tagsInfoProvider;
        _exportFolderProvider = exportFolderProvider;
        _settings = settings;
        // Both subscriptions are tied to Disposables, so they end when this service is disposed;
        // the validation handler runs synchronously with the event.
        infrastructureBroker.EventManager.GetEvent<ValidateAppDataFolderEvent>().Subscribe(ValidateAppDataFolderEventHandler).DisposeWith(Disposables);
        // The reopen handler is subscribed on a background thread, so it awaits the local data
        // store without blocking the raiser.
        infrastructureBroker.EventManager.GetEvent<ReopenRecentlyOpenedItemEvent>().SubscribeAsync(ReopenRecentlyOpenedItemHandler, ThreadOption.BackgroundThread).DisposeWith(Disposables);
    }

    /// <summary>
    /// File > Open Recents: the edit opens (or comes to the front) where it was open; one that is
    /// no longer here goes back as failed, and the list drops it.
    /// </summary>
    private async Task ReopenRecentlyOpenedItemHandler(RecentlyOpenedItemEventArgs args)
    {
        // Only the local edit store is consulted; an id that is missing there counts as gone, even
        // if the edit could exist elsewhere.
        if (await DataProvider.Edits.Local.Get(args.Item.Id) is null)
        {
            // Raising the failure event with the same args lets listeners identify which recent
            // item to remove.
            EventsManager.Raise<RecentlyOpenedItemReopenFailedEvent, RecentlyOpenedItemEventArgs>(args);
            return;
        }

        // No clip id is given and the placement comes from the recent item, so the edit reopens in
        // its recorded pane if possible; AutoPlay is false and no playlist opening mode is
        // applied.
        await OpenOrFocusEditHandler(new OpenOrFocusEditEventArgs(args.Item.Id, null, false, PlaylistOpeningModes.None, args.Item.Placement));
    }

    protected override async Task BrowseAndImportEditEventHandler(EventArgs arg)
    {
        var files = await _dialogService.OpenFilesDialogAsync(
            new[] { global::Pelberia.Editor.Model.Constants.ExportEdit.FileDialogFilter },
            _lastUsedPathsService.TryGetImportEditPath());

        // A cancelled dialog yields null or an empty array; either ends the handler before any
        // path is saved.
        if (files == null || files.Length == 0)
            return;

        // Only the first selected file is imported; any further selections are ignored.
        var firstFile = files.First();

        // The folder is saved before the import runs, so it is remembered even when the import
        // then fails.
        await _lastUsedPathsService.SaveImportEditPath(firstFile.DirectoryName);

        await ImportEditEventHandler(new ImportEditEventArgs(firstFile.FullName));
    }

    protected override async Task BrowseAndImportEditXmlEventHandler(BrowseAndImportEditXmlEventArgs args)
    {
        // The edit must have at least one media source before the file picker is shown, so the
        // user is not asked for a file that cannot be imported.
        if (!await HasVideosForXmlImport(args.EditId))
            return;
        
        var files = await _dialogService.OpenFilesDialogAsync(
            new[] { global::Pelberia.Editor.Model.Constants.ImportEditXml.FileDialogFilter },
            _lastUsedPathsService.TryGetImportClipsXmlPath());

        if (files == null || files.Length == 0)
            return;

        // As with edit import, only the first picked file is used.
        var firstFile = files[0];

        await _lastUsedPathsService.SaveImportClipsXmlPath(firstFile.DirectoryName);

        await ImportEditXml(firstFile.FullName, args.EditId);
    }

    /// <summary>
    /// Returns true only when the edit exists and references at least one media identifier; every
    /// false result has already shown its message box to the user.
    /// </summary>
    private async Task<bool> HasVideosForXmlImport(string editId)
    {
        var editState = await DataProvider.Edits.Get(editId);
        if (editState == null)
        {
            await _dialogService.MessageBoxAsync(
                /*title*/ ImportXmlErrorTitle,
                /*message*/ "Error retrieving edit id " + editId);
            return false;
        }

        var edit = editState.Data;
        // Distinct is applied before the emptiness test, but any single media source is enough to
        // return true.
        var distinctMediaIds = edit.MediaSources.Select(s => s.MediaIdentifier).Distinct().ToArray();
        if (distinctMediaIds.Any())
            return true;

        await _dialogService.MessageBoxAsync(
            /*title*/ ImportXmlErrorTitle,
            /*message*/ ImportXmlNoVideosMessage,
            /*format*/ MessageContentFormat.Markdown);

        return false;
    }

    /// <summary>
    /// Because this method is protected and callable without the browse step, it repeats the edit
    /// and media checks inside the busy scope before importing.
    /// </summary>
    protected async Task ImportEditXml(string filePath, string editId)
    {
        try
        {
            // The busy dispatcher shows the progress message while the whole fetch, check and
            // import sequence runs; any exception thrown inside is caught below.
            await _busy.Run(async _ =>
                {
                    var editState = await DataProvider.Edits.Get(editId);
                    
                    if (editState == null)
                    {
                        await _dialogService.MessageBoxAsync(
                            /*title*/ ImportXmlErrorTitle,
                            /*message*/ "Error retrieving edit id " + editId);
                        return;
                    }

                    var edit = editState.Data;
                    var distinctMediaIds = edit.MediaSources.Select(s => s.MediaIdentifier).Distinct().ToArray();
                    if (!distinctMediaIds.Any())
                    {
                        await _dialogService.MessageBoxAsync(
                            /*title*/ ImportXmlErrorTitle,
                            /*message*/ ImportXmlNoVideosMessage,
                            /*format*/ MessageContentFormat.Markdown);
                        return;
                    }

                    // A false result is a reported failure that gets its own message; a thrown
                    // exception goes to the catch block and is logged as well.
                    var importSuccess = await _bralavanXmlImportService.ImportXml(editState, filePath);

                    if (!importSuccess)
                    {
                        await _dialogService.MessageBoxAsync(
                            /*title*/ ImportXmlErrorTitle,
                            /*message*/ "Error importing XML file " + filePath);
                    }
                },
                /*message*/ "Importing edit from XML");
        }
        catch (Exception e)
        {
            // Logged as a warning with the file path; the user sees a generic message rather than
            // the exception text.
            Log.Warning(e, "Import Edit from XML for {File} failed", filePath);
            await _dialogService.MessageBoxAsync(
                /*title*/ ImportXmlErrorTitle,
                /*message*/ "Error importing edit from XML file " + filePath);
        }
    }

    /// <summary>
    /// Loading is synchronous, so the lambda wraps it in a completed task to fit the busy runner's
    /// asynchronous signature.
    /// </summary>
    protected override async Task ImportEditEventHandler(ImportEditEventArgs arg)
    {
        try
        {
            await _busy.Run(_ =>
            {
                _contentImportService.LoadEdit(arg.FilePath);
                return Task.CompletedTask;
            },
            /*message*/ "Importing edit");
        }
        catch (DataCorruptionException e)
        {
            Log.Warning(e, "Import Edit for {File} failed", arg.FilePath);
            _dialogService.MessageBox(
                /*title*/"Synergy Editor - Import Error",
                /*message*/$"Import failed{Environment.NewLine}File {arg.FilePath} is corrupted!");
        }
        catch (Exception e)
        {
            Log.Warning(e, "Import Edit for {File} failed", arg.FilePath);
            _dialogService.MessageBox(
                /*title*/"Synergy Editor - Import Error",
                /*message*/"Error importing edit from " + arg.FilePath);
        }
    }

    protected override async Task BrowseAndImportTaggingTemplateEventHandler(EventArgs arg)
    {
        // The filter accepts three template extensions in a single entry, and a null result means
        // the user cancelled.
        var file = await _dialogService.OpenFileDialogAsync("Templates(*.ssttmpl;*.xml;*.cwcode2sc)|*.ssttmpl;*.xml;*.cwcode2sc",
            _lastUsedPathsService.TryGetImportTaggingTemplatePath());

        if (file == null)
            return;

        // As with edit import, the folder is remembered before the import is attempted.
        await _lastUsedPathsService.SaveImportTaggingTemplatePath(file.DirectoryName);

        await ImportTaggingTemplateEventHandler(new ImportTaggingTemplateEventArgs(file.FullName));
    }

    protected override async Task ImportTaggingTemplateEventHandler(ImportTaggingTemplateEventArgs arg)
    {
        try
        {
            await _busy.Run(async _ =>
            {
                // The tagging view model both imports the template and opens it; a failure in
                // either step lands in the catch below.
                await _taggingViewModel.ImportAndOpenTemplate(arg.FilePath);
            },
            /*message*/ "Importing Tagging Template");
        }
        catch (Exception e)
        {
            Log.Warning(e, "Import Tagging Template for {File} failed", arg.FilePath);
            _dialogService.MessageBox(
                /*title*/"Synergy Editor - Import Error",
                /*message*/"Error importing template from " + arg.FilePath);
        }
    }

    /// <summary>
    /// The dialog is given the edit, the current user name and the selection flags, so it can offer
    /// only the export kinds the caller allows, such as video segments when the collector supports
    /// them.
    /// </summary>
    protected override void ExportEditEventHandler(ExportEditEventArgs args)
    {
        var exportEditDialogViewModel = new ExportEditDialogViewModel(
            _infrastructureBroker,
            _appBroker,
            _contextBroker,
            _configuration,
            _scopeAccessProvider,
            _fileSystemHelper,
            _exportFolderProvider,
            _settings,
            args.CustomerEdit,
            _user.Current.UserName,
            args.CustomerEdit.Title,
            isSelectionEmpty: args.IsSelectionEmpty,
            forceSelectionAsDefault: args.ForceSelectionAsDefault,
            canExportFullEdit: args.CanExportFullEdit,
            canExportVideoSegments: args.Collector.CanExportVideoSegments);

        // The callback runs when the dialog closes; a declined dialog (Accepted false) does
        // nothing.
        _dialogService.NavigateTo(
            exportEditDialogViewModel,
            true,
            viewModel =>
            {
                if (!viewModel.Accepted)
                    return;

                // The export is started without being awaited; Forget routes any exception to the
                // logger, so a failed export never reaches the dialog callback.
                this.Export(args, viewModel.GetDialogResult()).Forget(e =>
                {
                    Log.Error(e, "Export failed");
                });
            });
    }

    /// <summary>
    /// The text overlay provider for the edit is acquired before the export and released by edit id
    /// afterwards, so the two calls must stay paired. If one of the export methods throws,
    /// TryReleaseProvider still runs in the finally block. The exception then surfaces through the Forget handler in
    /// ExportEditEventHandler.
    /// </summary>
    private async Task Export(ExportEditEventArgs args, ExportEditDialogResultBase exportDialogBase)
    {
        Log.Verbose("Exporting: {Edit}, type: {ExportType}", args.CustomerEdit.Title, exportDialogBase.GetType().Name);

        // Get/create the TextOverlayProvider based on the provided EditState
        _bulkTextOverlayService.GetOrCreateProviderAndIncrementCounter(args.CustomerEditState);

        try
        {
            // The pattern match picks the export route from the runtime type of the dialog result;
            // any other result type yields 0 and exports nothing, but the provider is still
            // released.
            var exportedItemsCount = exportDialogBase switch
            {
                ExportEditDialogResultFolder exportFolderResult => await ExportToFolder(args, exportFolderResult),
                ExportEditDialogResultDaltatoEdit exportDaltatoEditResult => await ExportToSynergyFile(args, exportDaltatoEditResult),
                ExportEditDialogResultCsv exportCsvResult => await ExportToCsv(args, exportCsvResult),
                _ => 0
            };
        }
        finally
        {
            // Releasing by edit id pairs with the counter increment above, so every export that
            // acquired a provider gives it back whether it succeeded or threw.
            _bulkTextOverlayService.TryReleaseProvider(args.CustomerEdit.Id);
        }
    }

    /// <summary>
    /// Internal and virtual, so the dialog used by all three export routes can be replaced without
    /// touching the routes themselves.
    /// </summary>
    internal virtual ExportMediaDialogViewModelBase CreateExportMediaDialog(string dialogTitle)
    {
        return new ExportMediaDialogViewModel(_infrastructureBroker, _appBroker, _jobProgressManager,  _contentExportService, dialogTitle);
    }

    private async Task<int> ExportToFolder(ExportEditEventArgs args, ExportEditDialogResultFolder exportFolderResult)
    {
        var exportVideo = CreateExportMediaDialog($"Exporting edit {args.CustomerEdit.Title}");
        // The progress dialog is shown before items are gathered, so the user sees it while the
        // collector works.
        _dialogService.NavigateTo(exportVideo);

        // These two flags become GetItems' selectedOnly and fullMedia arguments; for example,
        // ExportContent.SelectedClips gives (true, false), AllVideoSegments gives (false, true),
        // and any other value gives (false, false).
        var exportSingleMp4 = exportFolderResult.ExportContent == ExportContent.SelectedClips;
        var exportVideosOnly = exportFolderResult.ExportContent == ExportContent.AllVideoSegments;

        // ConfigureAwait(false) lets the rest of this method continue on a thread-pool thread;
        // each item is passed through ApplyStartLate and then has its tag info filled before the
        // list is built.
        var exportData = (await args.Collector.GetItems(exportSingleMp4, exportVideosOnly)
                .ConfigureAwait(false))
            .Select(ApplyStartLate)
            .Tap(x => x.FillTagInfo(_tagsInfoProvider))
            .ToList();

        var exportedItemsCount = exportData.Count;

        // The output folder joins the root and the edit folder name; for example, root
        // "D:\Exports" and folder "Game1" give "D:\Exports\Game1", and the folder name also serves
        // as the export title.
        var exportOptions = new ExportFolderOptions()
        {
            OutputPath = Path.Combine(exportFolderResult.RootPath, exportFolderResult.EditFolder),
            Title = exportFolderResult.EditFolder,
            Playlist = args.SelectedView,
            SingleVideo = exportFolderResult.SingleMp4,
            IncludeTextOverlay = exportFolderResult.IncludeTextOverlay,
            Express = exportFolderResult.Express
        };

        // Broadcast to anyone who cares
        _exportObservable.OnNext(new ExportAction(exportData, exportOptions));
        // The count returned below is the number of items collected, not the number of files the
        // dialog writes.
        await exportVideo.Export(exportData, exportOptions);

        return exportedItemsCount;
    }

    /// <summary>
    /// Like the folder export, but it always passes fullMedia as false, and the options carry no
    /// video, overlay or express settings.
    /// </summary>
    private async Task<int> ExportToCsv(ExportEditEventArgs args, ExportEditDialogResultCsv exportFolderResult)
    {
        var exportVideo = CreateExportMediaDialog($"Exporting edit {args.CustomerEdit.Title}");
        _dialogService.NavigateTo(exportVideo);

        var exportSingleMp4 = exportFolderResult.ExportContent == ExportContent.SelectedClips;

        var exportData = (await args.Collector.GetItems(exportSingleMp4, false)
                .ConfigureAwait(false))
            .Select(ApplyStartLate)
            .Tap(x => x.FillTagInfo(_tagsInfoProvider))
            .ToList();

        var exportedItemsCount = exportData.Count();
        var exportOptions = new ExportCsvOptions
        {
            OutputPath = Path.Combine(exportFolderResult.RootPath, exportFolderResult.EditFolder),
            Title = exportFolderResult.EditFolder,
            Playlist = args.SelectedView
        };

        // Broadcast to anyone who cares
        _exportObservable.OnNext(new ExportAction(exportData, exportOptions));
        await exportVideo.Export(exportData, exportOptions);

        return exportedItemsCount;
    }
    
    /// <summary>
    /// Only clip rows are changed: each is cloned before its start-late offset is made a permanent
    /// trim, so the row shown in the editor keeps its own values. Every other item is returned
    /// unchanged.
    /// </summary>
    private IExportContent ApplyStartLate(IExportContent item)
    {
        if (item is CustomerClipRowBaseViewModel customerClip)
        {
            var editId = customerClip.EditId;
            return customerClip.Clone().ApplyStartLateAsPermanentTrim(editId,
                _condensePlaybackHandler);
        }

        return item;
    }

    private async Task<int> ExportToSynergyFile(ExportEditEventArgs args,
        ExportEditDialogResultDaltatoEdit exportDaltatoEditResult)
    {
        // The target is one file named after the edit folder plus the edit file extension, placed
        // directly in the root path.
        var fileName = Path.Combine(exportDaltatoEditResult.RootPath,
            exportDaltatoEditResult.EditFolder + global::Pelberia.Editor.Model.Constants.ExportEdit.EditFileExtension);

        // The initial count is 0, so WaitAsync below blocks until either the confirm callback or
        // the else branch releases it; the maximum of 1 matches the single release on each path.
        using var wait = new SemaphoreSlim(0, 1);
        var runExport = true;

        if (File.Exists(fileName))
        {
            Log.Information("File {FileName} already exists", fileName);
            _dialogService.ConfirmDialog("Confirm Save", fileName + " already exists. " +
                                                         Environment.NewLine + "Do you want to replace it?",
                confirmed =>
                {
                    // The user's answer decides whether the export runs; the captured flag is read
                    // only after the semaphore wait completes.
                    runExport = confirmed;
                    wait.Release();
                });
        }
        else
        {
            wait.Release();
        }

        await wait.WaitAsync();

        if (!runExport)
        {
            // A declined overwrite ends the export with a count of 0, before the progress dialog
            // is ever shown.
            return 0;
        }

        var exportVideo = CreateExportMediaDialog($"Exporting edit {args.CustomerEdit.Title}");
        _dialogService.NavigateTo(exportVideo);

        // Unlike the folder and CSV routes, the items here are neither trimmed by ApplyStartLate
        // nor given tag info; the edit and its editor clips travel in the options instead.
        var exportData = (await args.Collector.GetItems(selectedOnly: false, fullMedia: false)
                .ConfigureAwait(false))
            .ToArray();

        var editorClips = args.EditorClips;
        var customerEdit = args.CustomerEdit;

        var exportedItemsCount = exportData.Count();
        var exportOptions = new ExportSynergyFileOptions
        {
            OutputPath = fileName,
            Title = exportDaltatoEditResult.EditFolder,
            Edit = customerEdit,
            Clips = editorClips,
            PlaylistType = args.PlaylistType
        };

        // Broadcast to anyone who cares
        _exportObservable.OnNext(new ExportAction(exportData, exportOptions));
        await exportVideo.Export(exportData, exportOptions);

        return exportedItemsCount;
    }

    protected internal override async Task CopyContentRowsHandler(CopyContentRowsRequestEventArgs args)
    {
        // Auto-titling runs first, and it can cancel the copy by returning false; a null selection
        // passes through to the base handler unchanged.
        var shouldContinueOperation = await HandleAutoTitling(args.Selection?.Clips);
        if (shouldContinueOperation)
            await base.CopyContentRowsHandler(args);
    }

    protected internal override async Task AppendContentRowsToSequencerRowRequestHandler(AppendContentRowsToSequencerRowRequestEventArgs args)
    {
        // The same auto-titling gate as in copy is applied before rows are appended to a sequencer
        // row.
        var shouldContinueOperation = await HandleAutoTitling(args.Selection?.Clips);
        if (shouldContinueOperation)
            await base.AppendContentRowsToSequencerRowRequestHandler(args);
    }

    /// <summary>
    /// Handles auto-titling for a single clip row before an operation is performed.
    /// </summary>
    /// <param name="rows">The selected content rows.</param>
    /// <returns>true if the operation (e.g., copy, append, etc.) should continue; false otherwise</returns>
    private async Task<bool> HandleAutoTitling(IMediaContent[] rows)
    {
        // Auto-titling applies only when the option is on and the rows are exactly one clip row;
        // null rows, two rows or a non-clip row all return true and continue untouched.
        if (!_options.Current.GeneralOptions.AutoTitleEnabled ||
            rows is not [CustomerClipRowBaseViewModel clipRow])
        {
            // Only auto-title single clip rows
            return true;
        }

        var clipRows = new[] { clipRow };
        // With cloneBeforeEdit set, the service may put a titled copy into the one-element array
        // instead of editing the shown row.
        var shouldContinueOperation = await _autoTitleService.TryAutoTile(clipRows, cloneBeforeEdit: true);
        
        if (shouldContinueOperation)
        {
            // The possibly replaced clip is written back into the caller's rows array, so the
            // operation that continues uses the titled copy.
            rows[0] = clipRows[0];
        }

        return shouldContinueOperation;
    }

    protected override async Task OpenOrFocusEditHandler(OpenOrFocusEditEventArgs arg)
    {
        // The edit is read from the local store and dereferenced without a null check, so callers
        // are expected to pass an id that exists locally, as the reopen handler checks first.
        var customerEditState = await DataProvider.Edits.Local.Get(arg.EditId);
        var type = customerEditState.Data.EditType;
        var isSharedAsReadOnly = customerEditState.IsSharedAsReadOnlyFor(_user.Current.UserId);
        // Both StatsPlaylist and TeamSourceEdit edits open as a team source playlist with Stats as
        // the recording source; every other edit type gets a plain playlist type.
        var isAnyPlaylist = type is EditType.StatsPlaylist or EditType.TeamSourceEdit;

        PlaylistType playlistType = !isAnyPlaylist
            ? new PlaylistType(isSharedAsReadOnly, false, false, arg.PlaylistOpeningModes)
            {
                AutoPlay = arg.AutoPlay
            }
            : new TeamSourceEditPlaylistType(RecordingSource.Stats, isSharedAsReadOnly, false, arg.PlaylistOpeningModes)
            {
                AutoPlay = arg.AutoPlay
            };

        // Default placement is resolved from the playlist type. A focus request names the preferred
        // placement, or None (any pane of the edit) when the caller gives none.
        var placement = arg.PreferredPlacement == PanelPlacement.None ? playlistType.GetDefaultPaneType() : arg.PreferredPlacement;
        var editReference = new EditActiveReference
        {
            Edit = customerEditState,
            PlaylistType = playlistType,
            Title = customerEditState.Data.Title
        };

        // The filter carries the optional clip id, so the opened or focused edit can select that
        // clip.
        var filter = new EditFilterReference(arg.EditId, arg.ClipId);

        // An edit that is already opening or active (in the preferred placement, when the caller
        // names one) is focused instead of opened again, which avoids a duplicate panel.
        if (_appBroker.ActivePanelManager.HasOpeningOrActiveEdit(arg.EditId, arg.PreferredPlacement == PanelPlacement.None ? null : placement))
        {
            // The focus request passes the caller's original placement, which may be None, rather
            // than the resolved default pane.
            EventsManager.Raise<EditFocusRequestEvent, EditFocusRequestEventArgs>(new EditFocusRequestEventArgs(editReference,
                arg.PreferredPlacement, filter, arg.AutoPlay));
        }
        else
        {
            // A fresh open always receives a concrete placement, falling back to the playlist
            // type's default pane.
            EventsManager.Raise<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(editReference,
                filter, placement));
        }
    }

    protected void ValidateAppDataFolderEventHandler(ValidateAppDataFolderEventArgs arg)
    {
        // An empty or null expected folder means there is nothing to compare, so no warning is
        // shown.
        if (string.IsNullOrEmpty(arg.ExpectedAppDataFolder))
        {
            return;
        }

        // The comparison uses IOHelper.PathsEquals rather than plain string equality, and a
        // mismatch only warns the user without blocking anything.
        if (!IOHelper.PathsEquals(arg.ExpectedAppDataFolder, _storageLocator.Root))
        {
            _dialogService.MessageBox(
                /*title*/"Check Application Directory",
                /*message*/ "To create an Edit, your Source Manager and Synergy Editor Application data directories must be in the same folder location, for example, in your Documents folder. Go to the Options menu, under Tools, to check your settings on each application.  Please contact your system administrator or Synergy Support for more help.");
        }
    }
}
