/*
 * View model for a dialog that gathers image files to import as slides and lets the user order and
 * rename them before accepting. Files come from the file picker, clipboard paste, drops of
 * external file names, the recent-slides list or preset names. All except pasted image bytes pass
 * through HandleChosenFiles, which expands archives into in-memory entries, inserts the results
 * into FilesSource and records them in the recent-slides service. FilesSource feeds the bound
 * Files collection, which drives selection, preview, accept availability and GetImageFileInfos.
 * IsFilePickerOpen blocks accept, close and duration edits while the picker is shown, and
 * CleanUpFilesCache disposes the memory-backed entries kept apart from Disposables.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO.Compression;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using DynamicData;
using DynamicData.Kernel;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Utilities;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Media;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Dialogs;

public sealed partial class ImportSlideDialogViewModel
    : DialogViewModel
    , IDragDropTarget<FileNamesListData>
    , IDragDropTarget<ItemsSelectionData<FileViewModel>> // handling of the drag'n'drop in the file picker
{
    /// <summary>
    /// Pairs a FileInfo with a display title; OpenRead loads the whole file into memory and returns
    /// either the raw bytes or a re-encoded copy bounded by _maxWidth by _maxHeight.
    /// </summary>
    public class ImageFileInfoWrapper : IImageFileInfo
    {
        private readonly string _title;
        private readonly FileInfo _fileInfo;
        private readonly int  _maxWidth = 1600;
        private readonly int _maxHeight = 900;

        public ImageFileInfoWrapper(string title, FileInfo fileInfo, int? compressionThresholdSizeInBytes)
        {
            _title = title;
            _fileInfo = fileInfo;
            // A null threshold means file size never triggers compression, though a non-upright
            // image is still compressed.
            CompressionThresholdSizeInBytes = compressionThresholdSizeInBytes;
        }

        public string Title => _title;
        public string Name => _fileInfo.Name;
        public string Extension => _fileInfo.Extension;
        public string FullName => _fileInfo.FullName;
        public long Length => _fileInfo.Length;
        public int? CompressionThresholdSizeInBytes { get; }

        /// <summary>
        /// Compresses when the length exceeds the threshold or the image is not upright; with a
        /// 1048576 threshold, a 2,000,000-byte file is compressed while an upright 500,000-byte
        /// file is returned unchanged. The caller owns the returned stream; both intermediate
        /// streams are disposed here.
        /// </summary>
        public MemoryStream OpenRead()
        {
            using var fileInfoStream = _fileInfo.OpenRead();
            using var memo = new MemoryStream();

            fileInfoStream.CopyTo(memo);
            // The byte array is needed by both IsUpright and Compress, and it lets the returned
            // stream outlive the disposed memo.
            var inMemoryArray = memo.ToArray();

            if ((CompressionThresholdSizeInBytes.HasValue && _fileInfo.Length > CompressionThresholdSizeInBytes.Value) || !ImageOrientationHelper.IsUpright(inMemoryArray))
            {
                return new MemoryStream(ImageCompressor.Compress(inMemoryArray, _maxWidth, _maxHeight));
            }

            return new MemoryStream(inMemoryArray);
        }
    }
    
    /// <summary>
    /// 1048576 is 1024 × 1024 bytes; GetImageFileInfos passes it as the compression threshold.
    /// </summary>
    private const int MaximumAllowedFileSizeInBytes = 1048576; // 1 mb
    private readonly IDialogService _dialogService;
    private readonly IFileSystemHelper _fileSystemHelper;
    private readonly IImageFileInfoFactory _imageFileInfoFactory;
    private readonly IAppActionToolTipProvider _appActionToolTipProvider;
    private readonly ILastUsedPathsService _lastUsedPathsService;
    private readonly IRecentImageSlidesService _recentImageSlidesService;
    private readonly IStorageLocator _storageLocator;
    private readonly IClipboardProvider _clipboardProvider;
    /// <summary>
    /// Holds memory-backed file view models, those flagged DisposeWithCache and every pasted
    /// snapshot; they are disposed only by CleanUpFilesCache, not with Disposables.
    /// </summary>
    private readonly CompositeDisposable _filesCacheCleanup = new();
    private ILogger _logger;

    private ILogger Logger => _logger ??= Log.ForContext(GetType());

    public ImportSlideDialogViewModel(
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        IFileSystemHelper fileSystemHelper,
        IImageFileInfoFactory imageFileInfoFactory,
        ImportSlideDialogOptions options,
        IAppActionToolTipProvider appActionToolTipProvider,
        ILastUsedPathsService lastUsedPathsService,
        IRecentImageSlidesService recentImageSlidesService,
        IStorageLocator storageLocator) : base(infrastructureBroker, appBroker)
    {
        _dialogService = infrastructureBroker.DialogService;
        _fileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
        _imageFileInfoFactory = imageFileInfoFactory ?? throw new ArgumentNullException(nameof(imageFileInfoFactory));
        _appActionToolTipProvider = appActionToolTipProvider;
        _lastUsedPathsService = lastUsedPathsService;
        _recentImageSlidesService = recentImageSlidesService;
        _storageLocator = storageLocator;

        // A missing duration becomes 0.
        Duration = options.Duration ?? default;
        RangeDurationMin = options.RangeDurationMin;
        ShowDuration = options.ShowDuration;
        Title = options.DialogTitle;

        // IsFilePickerOpen is false during construction, so durations start editable; the
        // subscription below keeps this in sync afterwards.
        CanChangeDuration = !IsFilePickerOpen;
        _clipboardProvider = appBroker.ClipboardProvider;
        
        // CanAccept and CanClose both read IsFilePickerOpen, so their commands must be
        // re-evaluated each time the picker opens or closes.
        this.WhenAnyValue(vm => vm.IsFilePickerOpen)
            .Subscribe(_ =>
            {
                AcceptCommand.RaiseCanExecuteChanged();
                CloseCommand.RaiseCanExecuteChanged();
                CanChangeDuration = !IsFilePickerOpen;
            })
            .DisposeWith(Disposables);

        // Every selection change updates PreviewFileName, including null when nothing is selected.
        this.WhenAnyValue(x => x.SelectedFile).Subscribe(ShowPreview).DisposeWith(Disposables);

        FilesSource = new SourceList<FileViewModel>();
        
        // Binds FilesSource into the public Files collection; the argument 1 is DynamicData's
        // reset threshold, so a change set with more than one change resets the collection instead
        // of replaying each change. Each item is transformed into a subscription on its name:
        // Skip(1) drops the current value, Throttle waits one second after the last keystroke, and
        // the title of the recent slide with the same full path is then updated. DisposeMany
        // disposes that subscription, not the item, when the item is removed.
        FilesSource
            .Connect()
            .Bind(out var files, 1) // public Files
            .Transform(item => item
                .WhenAnyValue(x => x.NameWithoutExtension)
                .Skip(1)
                .Throttle(TimeSpan.FromSeconds(1))
                .ObserveOnUI()
                .SubscribeAsync(async newName =>
                {
                    var dirtySlide = RecentSlides.FirstOrDefault(x => x.RecentImageSlide.FileName == item.FileInfo.FullName);
                    if (dirtySlide == null)
                        return;
                    await _recentImageSlidesService.UpdateTitle(dirtySlide.RecentImageSlide, newName);
                }))
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposables);
        
        Files = files;

        PickFilesCommand = ReactiveCommand.CreateFromTask(DoPickFiles).DisposeWith(Disposables);

        // Polls the clipboard 0.1 s after creation and then every second; Concat runs each async
        // check only after the previous one completes. Paste is enabled when the clipboard holds
        // an image, or files when no image is found.
        var canPasteObservable = Observable.Concat(
            Observable.Timer(TimeSpan.FromSeconds(0.1), TimeSpan.FromSeconds(1))
                .ObserveOnUI()
                .Select(_ => Observable.FromAsync(async () =>
                {
                    bool canPaste = await _clipboardProvider.HasClipboardImage();
                    if (!canPaste)
                        canPaste = await _clipboardProvider.HasClipboardFiles();
                    return canPaste;
                })));
        PasteCommand = ReactiveCommand.CreateFromTask(DoPaste, canPasteObservable).DisposeWith(Disposables);

        // Removing an entry is disabled while a grid cell is being edited.
        RemoveFileViewModelCommand = ReactiveCommand.CreateFromTask<FileViewModel>(DoRemoveSelectedFileViewItem, this.WhenAnyValue(x => x.IsFilesGridEditing).Select(isEditing => !isEditing)).DisposeWith(Disposables);
        
        // Wraps each recent slide with commands to add it to the list or forget it. The Do step
        // runs after Bind, so HasRecentSlides reflects the bound collection after each change set.
        // DisposeMany disposes the wrappers when entries leave the service.
        _recentImageSlidesService
            .Connect()
            .Transform(recentImageSlide => new RecentImageSlideViewModel
            {
                RecentImageSlide = recentImageSlide,
                AddToSelectedCommand = ReactiveCommand.CreateFromTask(() => DoAddToSelected(recentImageSlide)),
                RemoveCommand = ReactiveCommand.CreateFromTask(() => DoRemoveRecentFile(recentImageSlide))
            })
            .ObserveOnUI()
            .Bind(out var recentSlides)
            .DisposeMany()
            .Do(_ => HasRecentSlides = recentSlides.Any())
            .Subscribe()
            .DisposeWith(Disposables);

        RecentSlides = recentSlides;

        // Prunes recent entries whose file name is empty or no longer exists; it runs
        // fire-and-forget and only logs failures.
        RemoveNonExistingRecentSlides();
    }

    private void RemoveNonExistingRecentSlides()
    {
        var notExisting = RecentSlides
            .Select(x => x.RecentImageSlide)
            .Where(x => string.IsNullOrEmpty(x.FileName) || !_fileSystemHelper.FileExists(x.FileName))
            .ToArray();

        _recentImageSlidesService.Remove(notExisting).Forget(e =>
        {
            Log.Error(e, "Failed to remove non-existing recent slides");
        });
    }

    /// <summary>
    /// Appends at the end, keeping the stored title as the preferred name; addToRecents is false
    /// because the entry already exists. A path that is no longer a file is ignored.
    /// </summary>
    private async Task DoAddToSelected(RecentImageSlide recentImageSlide)
    {
        var isFile = _fileSystemHelper.IsFile(recentImageSlide.FileName);
        if (isFile)
        {
            await HandleChosenFiles([new FileInfoWithPreferredName(new FileInfo(recentImageSlide.FileName), recentImageSlide.Title)], Files.Count, false);
        }
    }

    private async Task DoRemoveRecentFile(RecentImageSlide recentImageSlide)
    {
        await _recentImageSlidesService.Remove([recentImageSlide]);
    }

    /// <summary>
    /// Keeps only names that are existing files and appends them. HandleChosenFiles handles its own
    /// errors, so the catch mainly sees failures while filtering or creating FileInfo objects; it
    /// logs them and rethrows.
    /// </summary>
    public async Task InitializeAsync(IEnumerable<string> presetFileNames)
    {
        try
        {
            var fileInfosWithPreferredNames = presetFileNames
                .Where(fileName => _fileSystemHelper.IsFile(fileName))
                .Select(fileName => new FileInfoWithPreferredName(new FileInfo(fileName), null))
                .ToArray();

            await HandleChosenFiles(fileInfosWithPreferredNames, Files.Count);
        }
        catch (Exception exception)
        {
            Logger.Error(exception, $"Unable to initialize {nameof(ImportSlideDialogViewModel)}");
            throw;
        }
    }

    public ReadOnlyObservableCollection<FileViewModel> Files { get; }
    public SourceList<FileViewModel> FilesSource { get; set; }
    [Reactive] public partial FileViewModel SelectedFile { get; set; }
    [Reactive] public partial FileViewModel EditingItem { get; set; }

    [Reactive] public partial bool IsFilesGridEditing { get; set; }
    [Reactive] public partial ulong Duration { get; set; }
    [Reactive] public partial ulong RangeDurationMin { get; private set; }
    [Reactive] public partial bool ShowDuration { get; private set; }
    [Reactive] public partial bool CanChangeDuration { get; private set; }

    /// <summary>
    /// The flag stays set for the whole dialog call and the finally block clears it even on
    /// failure, so accept and close cannot stay disabled. The directory of the first chosen file is
    /// remembered for the next dialog. A cancelled or empty result ends in HandleChosenFiles' early
    /// return.
    /// </summary>
    private async Task DoPickFiles()
    {
        try
        {
            IsFilePickerOpen = true;
            var files = await _dialogService.OpenFilesDialogAsync(GetOpenFilesDialogFilters(),
                _lastUsedPathsService.TryGetImportImageSlidePath());

            if (files != null && files.Length > 0)
            {
                await _lastUsedPathsService.SaveImportImageSlidePath(files[0].DirectoryName);
            }

            var fileInfosWithPreferredNames = files
                ?.Select(x => new FileInfoWithPreferredName(x, null))
                .ToArray();

            await HandleChosenFiles(fileInfosWithPreferredNames, Files.Count);
        }
        finally
        {
            IsFilePickerOpen = false;
        }
    }

    [Reactive] public partial bool IsFilePickerOpen { get; private set; }

    public ReactiveCommand<Unit, Unit> PickFilesCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> PasteCommand { get; private set; }
    public ReactiveCommand<FileViewModel, Unit> RemoveFileViewModelCommand { get; }

    /// <summary>
    /// One paste can add both an image and a file list: the image is appended as a "Snapshot"
    /// entry, then the files are appended after it.
    /// </summary>
    private async Task DoPaste()
    {
        if (await _clipboardProvider.HasClipboardImage())
        {
            var imageBytes = await _clipboardProvider.GetClipboardImage();
            await HandleMemoryFiles(new MemoryStream(imageBytes));
        }

        if (await _clipboardProvider.HasClipboardFiles())
        {
            var fileInfos = (await _clipboardProvider.GetClipboardFiles())
                ?.Select(fn => new FileInfoWithPreferredName(new FileInfo(fn), null))
                .ToArray();
            await HandleChosenFiles(fileInfos, Files.Count);
        }
    }

    [Reactive] public partial string PreviewFileName { get; private set; }
    public string PasteTooltip => _appActionToolTipProvider.Paste;
    public ReadOnlyObservableCollection<RecentImageSlideViewModel> RecentSlides { get; }
    [Reactive] public partial bool HasRecentSlides { get; private set; }

    /// <summary>
    /// Each filter has the form "Label(patterns)|patterns". If the image extensions were ".png" and
    /// ".jpg", imageFilesExtensions would be "*.png;*.jpg", and the first filter would combine it
    /// with the archive patterns.
    /// </summary>
    public static IEnumerable<string> GetOpenFilesDialogFilters()
    {
        var imageFilesExtensions = FileSystemHelper.SupportedImageFileExtensions.Select(e => "*" + e).ToJoinedString(";");
        var compressedFilesExtensions = FileSystemHelper.SupportedCompressedFileExtensions.Select(e => "*" + e).ToJoinedString(";");
        var supportedExtensions = $"{imageFilesExtensions};{compressedFilesExtensions}";

        yield return $"Supported Files({supportedExtensions})|{supportedExtensions}";
        yield return $"Image Files({imageFilesExtensions})|{imageFilesExtensions}";
        yield return $"Compressed Files({compressedFilesExtensions})|{compressedFilesExtensions}";
        yield return "All Files(*.*)|*.*";
    }

    /// <summary>
    /// Null or empty input returns at once. Files are processed off the UI thread and inserted as
    /// one block at index. Each view model is registered for disposal with either the cache cleanup
    /// or the dialog, the first one is selected, and all of them are added to recents under their
    /// full path and current name. Any exception is logged and reported in a message box.
    /// </summary>
    private async Task HandleChosenFiles(FileInfoWithPreferredName[] fileInfos, int index, bool addToRecents = true)
    {
        if (fileInfos == null || fileInfos.Length == 0)
            return;

        try
        {
            var fileViewModels = await ProcessFiles(fileInfos);

            FilesSource.InsertRange(fileViewModels, index);

            foreach (var fileViewModel in fileViewModels)
            {
                if (fileViewModel.DisposeWithCache)
                {
                    _filesCacheCleanup.Add(fileViewModel);
                }
                else
                {
                    Disposables.Add(fileViewModel);
                }
            }

            await OnFilesItemsChanged();
            SelectedFile = fileViewModels.FirstOrDefault();

            if (addToRecents)
            {
                var recentImageSlide = fileViewModels.Select(fileViewModel => new RecentImageSlide(fileViewModel.FileInfo.FullName, fileViewModel.NameWithoutExtension)).ToArray();
                await _recentImageSlidesService.Add(recentImageSlide);
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "Adding files error");
            await _dialogService.MessageBoxAsync("Adding files error", "There was an error adding and processing selected file(s).");
        }
    }

    /// <summary>
    /// Sorts the chosen files naturally by name, so "img2" comes before "img10", then expands
    /// archives in that position; the work runs on the thread pool.
    /// </summary>
    private async Task<List<FileViewModel>> ProcessFiles(FileInfoWithPreferredName[] fileInfos)
    {
        return await Task.Run(() => fileInfos
            .OrderBy(fi => fi.FileInfo.Name, NaturalStringComparer.Instance)
            .SelectMany(CreateFileViewModels)
            .ToList());
    }

    private IEnumerable<FileViewModel> CreateFileViewModels(
        FileInfoWithPreferredName fileInfoWithPreferredName)
    {
        // Archive entries are sorted naturally by name without extension and keep their own names;
        // the preferred name applies only to plain files.
        return _fileSystemHelper.IsCompressedFile(fileInfoWithPreferredName.FileInfo.FullName)
            ? UnzipImageFiles(fileInfoWithPreferredName.FileInfo).files.OrderBy(f => f.NameWithoutExtension,
                NaturalStringComparer.Instance)
            : [new FileViewModel(fileInfoWithPreferredName.FileInfo, fileInfoWithPreferredName.PreferredName)];
    }

    /// <summary>
    /// Copies each archive entry accepted by IsImageFile(name, false) into its own memory stream
    /// and wraps it as a MemoryFileViewModel backed by the image cache. The compression ratio is
    /// limited to 100, and the last limit is 500,000,000 (2,500,000 × 200). Callers here use only
    /// the files part of the result.
    /// </summary>
    private (InMemoryUnzipper.UnzipResult result, IEnumerable<MemoryFileViewModel> files) UnzipImageFiles(FileInfo fileInfo)
    {
        return InMemoryUnzipper.Unzip(fileInfo.FullName, (stream, name) =>
                new MemoryFileViewModel(InMemoryUnzipper.CopyToMemoryStream(stream), Path.GetFileNameWithoutExtension(name), _storageLocator.ImageCache),
            name => _fileSystemHelper.IsImageFile(name, false),
            compressionRatioLimit: 100,
            2_500_000 * 200);
    }

    /// <summary>
    /// The snapshot is always appended at the end and registered with the cache cleanup, then
    /// selected and put into editing so its name can be changed at once. Errors are only logged,
    /// with no message box.
    /// </summary>
    private async Task HandleMemoryFiles(MemoryStream ms, bool addToRecents = true)
    {
        if (ms == null)
            return;

        try
        {
            var vm = new MemoryFileViewModel(ms, "Snapshot", _storageLocator.ImageCache);
            FilesSource.Add(vm);
            _filesCacheCleanup.Add(vm);
            await OnFilesItemsChanged();

            SelectedFile = vm;
            EditingItem = vm;

            if (addToRecents)
            {
                var recentImageSlide = new RecentImageSlide(vm.FileInfo.FullName, vm.NameWithoutExtension);
                await _recentImageSlidesService.Add([recentImageSlide]);
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "Paste image error");
        }
    }
    
    /// <summary>
    /// Files is a bound collection whose reference never changes, so the notification and the
    /// accept refresh are raised explicitly; CanAccept depends on Files.Any().
    /// </summary>
    private Task OnFilesItemsChanged()
    {
        this.RaisePropertyChanged(nameof(Files));
        AcceptCommand.RaiseCanExecuteChanged();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The index is taken before removal so the next item slides into the selection. Example: with
    /// 5 items, removing index 2 leaves 4, and 2 &lt; 3 selects Files[2], the former fourth item.
    /// Removing index 4 falls to LastOrDefault, and an emptied list selects null. The removed view
    /// model stays registered for disposal.
    /// </summary>
    private async Task DoRemoveSelectedFileViewItem(FileViewModel fileViewModel)
    {
        if (fileViewModel == null)
            return;

        var index = Files.IndexOf(fileViewModel);
        FilesSource.Remove(fileViewModel);
        SelectedFile = index < FilesSource.Count - 1 ? Files[index] : Files.LastOrDefault();
        await OnFilesItemsChanged();
    }

    private void ShowPreview(FileViewModel fileViewModel)
    {
        PreviewFileName = fileViewModel?.FileInfo.FullName;
    }

    protected override bool CanAccept()
    {
        return !IsFilePickerOpen && Files.Any();
    }

    /// <summary>
    /// Saves the recent slides without awaiting, logging any failure, then completes the accept.
    /// </summary>
    public override void Accept()
    {
        StoreRecentlyUsedSlides().Forget(ex => Log.Error(ex, "StoreRecentlyUsedSlides failed"));
        base.Accept();
    }

    /// <summary>
    /// Only files that already have a recent-slide entry with the same full path are passed to Add
    /// again; files without a match are skipped.
    /// </summary>
    private async Task StoreRecentlyUsedSlides()
    {
        var recentImageSlides = Files
            .Select(fileViewModel => RecentSlides.FirstOrDefault(x => x.RecentImageSlide.FileName == fileViewModel.FileInfo.FullName)?.RecentImageSlide)
            .Where(slide => slide != null).ToArray();
        await _recentImageSlidesService.Add(recentImageSlides);
    }

    protected override bool CanClose()
    {
        return !IsFilePickerOpen;
    }

    /// <summary>
    /// Uses each entry's possibly edited name as the title and the 1 MB threshold; the sequence is
    /// built lazily from Files when enumerated.
    /// </summary>
    public IEnumerable<IImageFileInfo> GetImageFileInfos()
    {
        return Files.Select(x => _imageFileInfoFactory.CreateImageFileInfo(x.NameWithoutExtension, x.FileInfo, MaximumAllowedFileSizeInBytes));
    }

    private bool IsDroppableFile(string fileName)
    {
        return _fileSystemHelper.IsImageFile(fileName) || _fileSystemHelper.IsCompressedFile(fileName);
    }

    public override bool UseKeyWhitelist => false;

    /// <summary>
    /// The paste hotkey runs DoPaste directly and logs errors, without going through PasteCommand's
    /// availability check.
    /// </summary>
    public override bool Execute(ActionKeys action, HotKey key)
    {
        if (action == ActionKeys.LibraryPasteFromClipboard)
            return InvokeAsHandled(() => DoPaste().Forget(e => Log.Error(e, "Paste error")));

        return base.Execute(action, key);
    }

    #region IDragDropTarget<FileNamesListData>

    /// <summary>
    /// External file lists are only drop payloads, so no drag data is produced and dragging never
    /// starts from this target.
    /// </summary>
    FileNamesListData? IDragDropTarget<FileNamesListData>.GetDragData(DragData data)
    {
        return null;
    }

    bool IDragDropTarget<FileNamesListData>.CanInitiateDragging(InitiateDraggingData data)
    {
        return false;
    }

    /// <summary>
    /// A drop is accepted when at least one dragged name is an image or an archive.
    /// </summary>
    bool IDragDropTarget<FileNamesListData>.CanAcceptDrop(FileNamesListData? draggedData, DropData? dropData)
    {
        return draggedData?.FileNames is not null && draggedData.FileNames.Any(IsDroppableFile) && dropData is not null;
    }

    /// <summary>
    /// Unsupported names are dropped silently. An empty list takes the files at 0; otherwise they
    /// go in at the drop position.
    /// </summary>
    async Task IDragDropTarget<FileNamesListData>.AcceptDrop(DropData? dropData, FileNamesListData draggedItems)
    {
        var fileInfos = draggedItems.FileNames
            .Where(IsDroppableFile)
            .Select(f => new FileInfo(f))
            .ToArray();

        var index = 0;
        if (Files.Any())
        {
            var dropIndex = OrderingHelper.GetDropIndex(Files, dropData, Files.Count);
            index = dropIndex.EffectivePosition;
        }

        await HandleChosenFiles(fileInfos.Select(x => new FileInfoWithPreferredName(x, null)).ToArray(), index);
    }

    #endregion

    #region IDragDropTarget<ItemsSelectionData<FileViewModel>

    /// <summary>
    /// Maps the dragged grid indexes to entries in Files; any other drag data type throws.
    /// </summary>
    ItemsSelectionData<FileViewModel>? IDragDropTarget<ItemsSelectionData<FileViewModel>>.GetDragData(DragData data)
    {
        if (data is ItemsListDragData listData)
        {
            return new ItemsSelectionData<FileViewModel>(
                listData.Indexes.Select(index => Files[index]).AsArray(),
                PanelDescriptor.None);
        }

        throw new ArgumentException($"Drag data has to be {typeof(ItemsListDragData)}");
    }

    bool IDragDropTarget<ItemsSelectionData<FileViewModel>>.CanInitiateDragging(InitiateDraggingData data)
    {
        return true;
    }

    bool IDragDropTarget<ItemsSelectionData<FileViewModel>>.CanAcceptDrop(ItemsSelectionData<FileViewModel> draggedData, DropData? dropData)
    {
        return draggedData.Items is not null && draggedData.Items.Any() && dropData is not null;
    }

    /// <summary>
    /// Reorders within the list. Removing the dragged items first shifts later positions, so the
    /// index is reduced by one when dropping after the first dragged item. Example: with [A,B,C,D],
    /// dragging A from 0 to position 3 gives 2; after removal [B,C,D], inserting at 2 gives
    /// [B,C,A,D]. Only the first dragged item's position is used for this adjustment.
    /// </summary>
    Task IDragDropTarget<ItemsSelectionData<FileViewModel>>.AcceptDrop(DropData? dropData, ItemsSelectionData<FileViewModel> data)
    {
        if (dropData == null || data == null)
            return Task.CompletedTask;
        
        var dropIndex = OrderingHelper.GetDropIndex(Files, dropData, Files.Count);
        var index = dropIndex.EffectivePosition;
        var itemIndex = Files.IndexOf(data.Items.First());

        if (index > itemIndex)
            index--;
        
        FilesSource.RemoveMany(data.Items);
        FilesSource.InsertRange(data.Items, index);
        
        return Task.CompletedTask;
    }

    #endregion

    /// <summary>
    /// Disposes the memory-backed entries; an Rx CompositeDisposable that is already disposed also
    /// disposes any item added to it afterwards at once.
    /// </summary>
    public void CleanUpFilesCache()
    {
        _filesCacheCleanup.Dispose();
    }
}
