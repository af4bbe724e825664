/*
 * Collects video files to import into a dialog and can create an edit from them. Files arrive in
 * three ways: the picker, preset names passed to InitializeAsync, or dropped file names. Each path
 * skips files already listed, matching full paths case-insensitively, and adds the rest to
 * FilesSource, which is bound to the read-only Files. Every change then re-analyzes all listed
 * files, and the first error found becomes SelectedFilesValidationState. EditName follows the
 * first file's name until the user changes it and is cleared when the list empties. A second drag
 * target reorders rows, and Accept stores the chosen options before calling the base Accept.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Kernel;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.States;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Core.Utilities.VideoInfo;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.DialogValues;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Media;
using LanvaLix.Sport;
using System.Reactive.Disposables;
using Unit = System.Reactive.Unit;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Dialogs;

public partial class CreateImportEditDialogViewModel : CreateIngestionDialogViewModelBase,
    IDragDropTarget<FileNamesListData>,
    IDragDropTarget<ItemsSelectionData<FileViewModel>> {
    /// <summary>
    /// GetMediaInfoOrError assigns this message both when the analyzer returns null and when it
    /// throws, so the user sees the same text in either case.
    /// </summary>
    private const string MediaErrorMessage = "Incorrect media file or file format is not supported.";

    /// <summary>
    /// Optional. When it is null, InitializeAsync skips loading and the event type falls back to
    /// the first one offered.
    /// </summary>
    private readonly ICreateLiveCaptureDialogValuesStore? _dialogValuesStore;
    private readonly IMediaFileAnalyzer _mediaFileAnalyzer;

    /// <summary>
    /// Fed by the collection-changed observable set up in the constructor, so HasFiles turns true
    /// once the list holds any file.
    /// </summary>
    private readonly ObservableAsPropertyHelper<bool> _hasFiles;
    private FileViewModel? _selectedFile;

    private readonly IDateTimeService _dateTimeService;

    // For D&D
    private readonly IFileSystemHelper _fileSystemHelper;

    private readonly ILastUsedPathsService _lastUsedPathsService;

    /// <summary>
    /// Starts as an empty instance, so UpdateMediaFileInfo can call Clear or Update on the first
    /// selection.
    /// </summary>
    private MediaFileInfoViewModel? _mediaFileInfo = new();
    /// <summary>
    /// Filled once in the constructor: three actions when ManageSourceEdits is set, otherwise two
    /// without CreateTimeline. The first entry becomes the initial selection.
    /// </summary>
    public List<ImportAction> ImportActions { get; set; }

    [Reactive]
    public partial ImportAction SelectedImportAction { get; set; }

    public bool HasFiles => _hasFiles.Value;

    /// <summary>
    /// Read once from the date/time service at construction and never refreshed.
    /// </summary>
    public DateTime CreationDate { get; }

    /// <summary>
    /// Written only by the DoUploadToCloud subscription, so it mirrors that flag and starts true.
    /// </summary>
    public bool ConvertToHls { get; private set; }

    [Reactive]
    public partial bool IsIncludeAudio { get; set; }

    [Reactive]
    public partial bool IsTransmux { get; set; }

    /// <summary>
    /// Invoked after EditName is auto-filled from a selected file, and only when CanEditName holds.
    /// </summary>
    public Action? OnFocusAndSelectEditNameRequested { get; set; }


    public override string Title => CanEditNameConfig
        ? "Import Video"
        : "Add Imported Video to Edit";

    public ReadOnlyObservableCollection<FileViewModel> Files { get; }

    /// <summary>
    /// The mutable source behind Files. All additions, removals and moves go through it.
    /// </summary>
    public SourceList<FileViewModel> FilesSource { get; }

    public ReactiveCommand<Unit, Task> PickFilesCommand { get; private set; }

    public ReactiveCommand<FileViewModel, Unit> RemoveFileViewModelCommand { get; }

    public ICommand ToggleAudioCommand { get; }

    public ICommand ToggleTransmuxCommand { get; }

    [Reactive]
    public partial IValidationState SelectedFilesValidationState { get; set; } = ValidationState.Valid;

    [Reactive]
    public partial bool IsFilesGridEditing { get; set; }

    public CreateImportEditDialogViewModel(string editName, InfrastructureBroker infrastructureBroker, AppBroker appBroker,
        ICreateLiveCaptureDialogValuesStore? dialogValuesStore, IScopeAccessProvider scopeAccessProvider, IMediaFileAnalyzer mediaFileAnalyzer, IDateTimeService dateTimeService, IFileSystemHelper fileSystemHelper, ILastUsedPathsService lastUsedPathsService)
        : base(editName, infrastructureBroker, appBroker, scopeAccessProvider) {
        _dialogValuesStore = dialogValuesStore;
        _mediaFileAnalyzer = mediaFileAnalyzer ?? throw new ArgumentNullException(nameof(mediaFileAnalyzer));
        _dateTimeService = dateTimeService ?? throw new ArgumentNullException(nameof(dateTimeService));
        _fileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
        _lastUsedPathsService = lastUsedPathsService;
        FilesSource = new SourceList<FileViewModel>();
        // Bind comes before Transform, so Files holds the FileViewModels themselves. The transform
        // only creates one rename subscription per file, and DisposeMany disposes it when that
        // file leaves the list.
        FilesSource
            .Connect()
            .Bind(out var files)
            .Transform(file => file.WhenAnyValue(f => f.NameWithoutExtension).PairWithPrevious(file.NameWithoutExtension)
                .Subscribe(x => {
                    // Only the file that is currently first in Files drives EditName. Renames of
                    // any other file are ignored.
                    if (!Equals(file, Files?.FirstOrDefault())) {
                        return;
                    }

                    // EditName follows the rename only while it still equals the file's old name,
                    // so a name typed by the user is kept. For example, EditName "clip1" with the
                    // file renamed from "clip1" to "intro" becomes "intro", while "Final" stays
                    // "Final".
                    if (x.PreviousValue == EditName) {
                        EditName = x.CurrentValue;
                    }
                }))
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposables);

        Files = files;
        PickFilesCommand = ReactiveCommand.Create(PickFilesAndLogErrors).DisposeWith(Disposables);

        // The command can execute only while IsFilesGridEditing is false.
        RemoveFileViewModelCommand = ReactiveCommand.CreateFromTask<FileViewModel>(RemoveSelectedFileViewItem,
            this.WhenAnyValue(x => x.IsFilesGridEditing)
                .Select(isEditing => !isEditing))
            .DisposeWith(Disposables);


        ToggleAudioCommand = ReactiveCommand.Create(() => IsIncludeAudio = !IsIncludeAudio).DisposeWith(Disposables);
        ToggleTransmuxCommand = ReactiveCommand.Create(() => IsTransmux = !IsTransmux).DisposeWith(Disposables);

        List<ImportAction> importActions = [];

        // Without ManageSourceEdits the timeline option is left out, so CreateCustomEdit becomes
        // the default.
        if (!ScopeAccessProvider.ManageSourceEdits) {
            importActions.Add(ImportAction.CreateCustomEdit);
            importActions.Add(ImportAction.ImportOnly);
        }
        else {
            importActions.Add(ImportAction.CreateTimeline);
            importActions.Add(ImportAction.CreateCustomEdit);
            importActions.Add(ImportAction.ImportOnly);
        }

        ImportActions = importActions;
        // The list always holds two or three actions here, so FirstOrDefault is never null.
        SelectedImportAction = ImportActions.FirstOrDefault()!;
        CreationDate = dateTimeService.Now;
        IsIncludeAudio = true;
        IsTransmux = false;
        // Setting this also sets ConvertToHls to true through the subscription below.
        DoUploadToCloud = true;

        // this will prepopulate the Convert-To-HLS checkbox
        this.WhenAnyValue(vm => vm.DoUploadToCloud)
            .Subscribe(doUploadToCloud => ConvertToHls = doUploadToCloud);


        // Re-evaluates whether the dialog can be accepted
        this.WhenAnyValue(
                vm => vm.IsCreateEditEnabled,
                vm => vm.EditName,
                vm => vm.Type,
                vm => vm.AssignedGame,
                vm => vm.Files,
                vm => vm.SelectedFile)
            .Subscribe(_ => { AcceptCommand?.RaiseCanExecuteChanged(); })
            .DisposeWith(Disposables);

        // observations for the selected combo item radio buttons
        this.WhenAnyValue(vm => vm.SelectedImportAction)
            .Subscribe(act => {
                // Any other value leaves IsCreateEditEnabled unchanged.
                switch (act) {
                    case ImportAction.ImportOnly:
                        IsCreateEditEnabled = false;
                        break;
                    case ImportAction.CreateTimeline:
                    case ImportAction.CreateCustomEdit:
                        IsCreateEditEnabled = true;
                        break;
                }
            })
            .DisposeWith(Disposables);

        this.WhenAnyValue(vm => vm.SelectedFile)
            .Subscribe(async fvm => {
                // A null selection returns before UpdateMediaFileInfo, so the info panel keeps the
                // data of the previous file.
                if (fvm == null) {
                    return;
                }

                UpdateMediaFileInfo();

                // Auto-fills EditName only when it is empty and the file name is not, so an
                // existing name is never overwritten here.
                if (!string.IsNullOrEmpty(fvm.NameWithoutExtension) && string.IsNullOrEmpty(EditName)) {
                    EditName = fvm.NameWithoutExtension;
                    if (CanEditName) {
                        OnFocusAndSelectEditNameRequested?.Invoke();
                    }
                }
            })
            .DisposeWith(Disposables);

        // Clears EditName once the last file is gone. ObserveOnUI moves the check onto the UI
        // scheduler.
        ObservableEx.GetCollectionChangedObservable(Files)
            .ObserveOnUI()
            .Subscribe(o => {
                if (Files.Any()) {
                    return;
                }

                EditName = string.Empty;
            })
            .DisposeWith(Disposables);

        _hasFiles = ObservableEx.GetCollectionChangedObservable(Files)
            .ObserveOnUI()
            .Select(o => Files.Any())
            .ToProperty(this, o => o.HasFiles, scheduler: null)
            .DisposeWith(Disposables);

        // some validation rules
        this.ValidationRule(
                vm => vm.EditName,
                this.WhenAnyValue(
                        o => o.EditName,
                        o => o.IsCreateEditEnabled,
                        o => o.HasFiles,
                        (edtName, isCreateEditEnabled, hasFiles) => (edtName, isCreateEditEnabled, hasFiles))
                    .Select(x => {
                        // The name is required only when files exist and an edit will be created.
                        // ImportOnly, or an empty list, always passes.
                        if (x.hasFiles && string.IsNullOrWhiteSpace(x.edtName) && x.isCreateEditEnabled) {
                            return new ValidationState(false, "Edit Name is required");
                        }

                        return ValidationState.Valid;
                    }))
            .DisposeWith(Disposables);

        // Fails with "Required" while the file list is empty.
        this.ValidationRule(
                vm => vm.Files,
                this.WhenAnyValue(o => o.HasFiles),
                _ => HasFiles,
                _ => "Required")
            .DisposeWith(Disposables);
        
        // Reflects the state that ValidateSelectedFiles sets, including the invalid, message-less
        // state held during analysis.
        this
            .ValidationRule(
                vm => vm.SelectedFile,
                this.WhenAnyValue(o => o.SelectedFilesValidationState))
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// Removes the item, reselects the new first file (or null when the list empties), renames the
    /// edit only if it matched the removed file, then re-analyzes the files that remain.
    /// </summary>
    public async Task RemoveSelectedFileViewItem(FileViewModel? fileViewModel) {
        if (fileViewModel == null) {
            return;
        }

        // NameWithoutExtension is compared as is, so a name like "clip.part" stays "clip.part".
        var shortFileName = fileViewModel.NameWithoutExtension;
        FilesSource.Remove(fileViewModel);
        SelectedFile = Files.FirstOrDefault();

        if (shortFileName == this.EditName) {
            // For example, removing "a" while EditName is "a" and "b" is now first sets EditName
            // to "b". An empty list gives an empty string.
            EditName = this.SelectedFile?.NameWithoutExtension ?? string.Empty;
        }
        await OnFilesItemsChanged();
    }

    public IInfoDialogProvider InfoDialogProvider => AppBroker.InfoDialogProvider;

    public async Task InitializeAsync(IEnumerable<string>? presetFileNames) {
        // Any stored dialog values are fetched here; when there is no store or it has no values
        // the result is null. The event type starts at the stored one when it is offered, else the first.
        var valuesResult = _dialogValuesStore == null ? null : await _dialogValuesStore.LoadImportEditValues();
        SelectedEventType = valuesResult != null && EventTypes.Contains(valuesResult.GameType) ? valuesResult.GameType : EventTypes[0];

        if (presetFileNames != null) {
            // Preset names carry no preferred name. FileInfo does not check that the path exists,
            // so a missing path still enters the list.
            FileInfoWithPreferredName[] fileInfos = presetFileNames.Select(fileName => new FileInfoWithPreferredName(new FileInfo(fileName), null)).ToArray();
            await HandleChosenFiles(fileInfos);
        }
    }

    /// <summary>
    /// Wraps PickFiles for the command, so a failure in the dialog, the path save or the analysis
    /// is logged instead of thrown.
    /// </summary>
    private async Task PickFilesAndLogErrors() {
        try {
            await PickFiles();
        }
        catch (Exception ex) {
            Logger.Error(ex, "Unable to import picked files");
        }
    }

    public async Task PickFiles() {
        // Builds a semicolon-joined pattern. For example, the extensions ".mp4" and ".mov" give
        // "*.mp4;*.mov".
        var fileTypeFilter =
            Client.FileSystemHelper.SupportedVideoFileExtensions
                .Select(e => "*" + e)
                .ToJoinedString(";");

        var files =
            await DialogService.OpenFilesDialogAsync(
                new[] {
                    "Video Files(" + fileTypeFilter + ")|" + fileTypeFilter,
                    "All Files(*.*)|*.*"
                }, initialDirectory: _lastUsedPathsService.TryGetImportVideoPath());

        // Stores the first picked file's folder as the next initial directory. A cancelled or
        // empty pick leaves the stored path as it was.
        if (files != null && files.Length > 0) {
            await _lastUsedPathsService.SaveImportVideoPath(files[0].DirectoryName);
        }

        FileInfoWithPreferredName[]? fileInfos = files?.Select(x => new FileInfoWithPreferredName(x, null)).ToArray();

        await HandleChosenFiles(fileInfos);
    }

    /// <summary>
    /// Null input returns at once. Files already listed are dropped by full path, ignoring case.
    /// The rest are sorted naturally, so "clip2" comes before "clip10", and appended at the end.
    /// The list is then revalidated and the first file is selected.
    /// </summary>
    private async Task HandleChosenFiles(FileInfoWithPreferredName[]? fileInfos) {
        if (fileInfos == null) {
            return;
        }

        var filtered = fileInfos
            .Where(fi => !Files.Any(f =>
                string.Equals(f.FileInfo.FullName, fi.FileInfo.FullName, StringComparison.OrdinalIgnoreCase)))
            .ToList();

        if (filtered.Count == 0) {
            return;
        }

        var orderedFiles = filtered
            .OrderBy(fi => fi.FileInfo.Name, NaturalStringComparer.Instance)
            .Select(fi => new FileViewModel(fi.FileInfo, fi.PreferredName))
            .ToList();

        FilesSource.AddRange(orderedFiles);

        // The dialog's Disposables take ownership of each new FileViewModel.
        orderedFiles.ForEach(f => Disposables.Add(f));

        await OnFilesItemsChanged();

        SelectedFile = Files.FirstOrDefault();
    }

    private async Task OnFilesItemsChanged() {
        // Raised by hand because the Files reference never changes, yet the accept re-evaluation
        // observes Files through WhenAnyValue.
        this.RaisePropertyChanged(nameof(Files));
        await ValidateSelectedFiles();
    }

    private async Task ValidateSelectedFiles() {
        // Set invalid before analysis starts, so the SelectedFile rule fails until every file has
        // been analyzed.
        SelectedFilesValidationState = new ValidationState(false, string.Empty);
        // Every listed file is re-analyzed on each change, not only the new ones. The analysis
        // runs over a snapshot copy of the list.
        var mediaErrorMessage = await AnalyzeAllMedia(Files.ToList(), _mediaFileAnalyzer);

        SelectedFilesValidationState = !string.IsNullOrEmpty(mediaErrorMessage)
            ? new ValidationState(false, mediaErrorMessage)
            : ValidationState.Valid;
    }

    /// <summary>
    /// Finds the selected instance by reference. It shows that file's media info when analysis
    /// produced some, and clears the panel otherwise. A selection not found in Files changes
    /// nothing.
    /// </summary>
    private void UpdateMediaFileInfo() {
        if (SelectedFile == null) {
            MediaFileInfo.Clear();
            return;
        }

        foreach (var fileViewModel in Files) {
            if (!ReferenceEquals(fileViewModel, SelectedFile)) {
                continue;
            }

            if (fileViewModel.MediaInfo != null) {
                MediaFileInfo.Update(fileViewModel.MediaInfo);
                return;
            }

            MediaFileInfo.Clear();
            break;
        }
    }

    /// <summary>
    /// A plain raise-and-set. The side effects of a selection change live in the constructor's
    /// SelectedFile subscription.
    /// </summary>
    public FileViewModel? SelectedFile {
        get => _selectedFile;
        set {
            this.RaiseAndSetIfChanged(ref _selectedFile, value);
        }
    }

    /// <summary>
    /// Analyzes files one at a time and overwrites each file's MediaInfo and ErrorMessage. It
    /// returns the first error in list order, or null when no file has one.
    /// </summary>
    private static async Task<string?> AnalyzeAllMedia(IList<FileViewModel> files,
        IMediaFileAnalyzer mediaFileAnalyzer) {
        foreach (var fileViewModel in files) {
            var (mediaInfo, errorMessage) = await GetMediaInfoOrError(fileViewModel.FileInfo.FullName, mediaFileAnalyzer);
            fileViewModel.MediaInfo = mediaInfo;
            fileViewModel.ErrorMessage = errorMessage;
        }

        return files.FirstOrDefault(x => x.HasError)?.ErrorMessage;
    }

    /// <summary>
    /// Any exception from the analyzer becomes the error message. In that case mediaInfo stays
    /// null.
    /// </summary>
    private static async Task<(IMediaInfo? mediaInfo, string? errorMessage)> GetMediaInfoOrError(string fullName, IMediaFileAnalyzer mediaFileAnalyzer) {
        string? errorMessage = null;
        IMediaInfo? mediaInfo = null;
        try {
            mediaInfo = await mediaFileAnalyzer.GetMediaInfo(fullName);
            if (mediaInfo == null) {
                errorMessage = MediaErrorMessage;
            }
        }
        catch (Exception) {
            errorMessage = MediaErrorMessage;
        }
        return (mediaInfo, errorMessage);
    }


    public MediaFileInfoViewModel? MediaFileInfo {
        get => _mediaFileInfo;
        private set {
            this.RaiseAndSetIfChanged(ref _mediaFileInfo, value);
        }
    }

    /// <summary>
    /// The save is attempted first. Any failure, including the absence of a store, is logged, and
    /// base.Accept still runs afterwards.
    /// </summary>
    public override async void Accept() {
        try {
            await _dialogValuesStore!.Save(new CreateImportEditDialogValues {
                GameType = Type,
                DoUploadToCloud = DoUploadToCloud,
                IsCreateEditEnabled = IsCreateEditEnabled,
                IsPreviewMuted = IsPreviewMuted,
                IsIncludeAudio = IsIncludeAudio,
                IsTransmux = IsTransmux,
                ConvertToHls = ConvertToHls
            });
        }
        catch (Exception ex) {
            Logger.Error(ex, "Unable to accept Create Live Capture dialog");
        }

        base.Accept();
    }

    /// <summary>
    /// Dropped file names are the only data taken from this target, so it yields no drag data.
    /// </summary>
    FileNamesListData? IDragDropTarget<FileNamesListData>.GetDragData(DragData data) {
        return null;
    }

    /// <summary>
    /// This target never starts a drag of file names. It only receives them.
    /// </summary>
    bool IDragDropTarget<FileNamesListData>.CanInitiateDragging(InitiateDraggingData data) {
        return false;
    }

    /// <summary>
    /// Accepts a drop only if at least one dragged name is not already listed and the file system
    /// helper reports it as a video file.
    /// </summary>
    bool IDragDropTarget<FileNamesListData>.CanAcceptDrop(FileNamesListData? draggedData, DropData dropData) {
        return draggedData?.FileNames != null && draggedData.FileNames.Any() &&
               RemoveFileNameDuplicates(draggedData).Any(f => _fileSystemHelper.IsVideoFile(f));
    }

    async Task IDragDropTarget<FileNamesListData>.AcceptDrop(DropData dropData, FileNamesListData draggedItems) {
        // Unlike HandleChosenFiles, this path keeps only video files, sorts them by name without
        // extension, and inserts them at the drop position instead of appending.
        var orderedFiles = RemoveFileNameDuplicates(draggedItems)
            .Where(f => _fileSystemHelper.IsVideoFile(f)).Select(f=>new FileViewModel(new FileInfo(f), null)).OrderBy(f => f.NameWithoutExtension, NaturalStringComparer.Instance).ToList();

        var insertionIndex = 0;
        if (Files.Any()) {
            // With an empty list the files go in at index 0, and the drop helper is not consulted.
            insertionIndex = OrderingHelper.GetDropIndex(Files, dropData, Files.Count).EffectivePosition;
        }

        FilesSource.InsertRange(orderedFiles, insertionIndex);

        orderedFiles.ForEach(f => Disposables.Add(f));

        await OnFilesItemsChanged();
        // An existing selection is kept, whereas picking files always resets it to the first file.
        if (SelectedFile == null) {
            SelectedFile = Files.FirstOrDefault();
        }
    }

    /// <summary>
    /// Lazy: each enumeration checks the names against Files as it stands at that moment.
    /// </summary>
    private IEnumerable<string> RemoveFileNameDuplicates(FileNamesListData draggedItems) {
        return draggedItems.FileNames.Where(o => { return !Files.Any(p => String.Equals(p.FileInfo.FullName, o, StringComparison.OrdinalIgnoreCase)); });
    }


    ItemsSelectionData<FileViewModel>? IDragDropTarget<ItemsSelectionData<FileViewModel>>.GetDragData(DragData data) {
        // Maps the grid's row indexes to the FileViewModels in Files. Any other kind of drag data
        // throws.
        if (data is ItemsListDragData itemsListDragData)
            return new ItemsSelectionData<FileViewModel>(itemsListDragData.Indexes.Select(index => Files[index]).AsArray(),
                PanelDescriptor.None);
        throw new ArgumentException($"Drag data has to be {typeof(ItemsListDragData)}");
    }

    /// <summary>
    /// Rows in the list can always be dragged for reordering.
    /// </summary>
    bool IDragDropTarget<ItemsSelectionData<FileViewModel>>.CanInitiateDragging(InitiateDraggingData data) {
        return true;
    }

    bool IDragDropTarget<ItemsSelectionData<FileViewModel>>.CanAcceptDrop(ItemsSelectionData<FileViewModel>? draggedData, DropData dropData) {
        return draggedData.Items != null && draggedData.Items.Any();
    }

    Task IDragDropTarget<ItemsSelectionData<FileViewModel>>.AcceptDrop(DropData dropData, ItemsSelectionData<FileViewModel>? data) {
        var editsToMove = data?.Items;

        if (dropData is not { } || editsToMove is null || !editsToMove.Any()) {
            return Task.CompletedTask;
        }

        var insertionIndex = OrderingHelper.GetDropIndex(Files, dropData, Files.Count).EffectivePosition;
        // A drop at the top puts a new file first. If EditName still followed the old first file,
        // it switches to the first dragged item's name.
        if (insertionIndex == 0 && Files.FirstOrDefault()?.NameWithoutExtension == EditName) {
            EditName = data.Items.FirstOrDefault()?.NameWithoutExtension ?? string.Empty;
        }

        // The drop index is computed against the list before removal; when moving down, removing
        // each dragged item above the drop index shifts later positions by one. For example, moving index 1 to drop
        // index 4 in five files inserts at 3.
        var removedBefore = data!.Items.Count(item => {
            var itemIndex = Files.IndexOf(item);
            return itemIndex >= 0 && itemIndex < insertionIndex;
        });
        insertionIndex -= removedBefore;

        // The dragged items are removed and then reinserted as one block, in dragged order, at the
        // adjusted index.
        FilesSource.RemoveMany(data.Items);

        FilesSource.InsertRange(data.Items, insertionIndex);

        return Task.CompletedTask;
    }
}
