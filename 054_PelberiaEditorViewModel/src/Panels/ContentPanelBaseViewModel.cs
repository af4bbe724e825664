/*
 * Base view model for panels that list an edit's clip rows. It adds clipboard copy, paste and
 * duplicate, a search bar with text and column filters, and shared slide and sharing state. Copy
 * stores transient-edit clip states in a clipboard resolved from the container. Paste and
 * duplicate clone clip states, build rows (or one group slide row), insert them into the grid and
 * select them, then queue the save on a chain so saves run one after another. The insert's outer
 * task finishes once rows are in the grid, while the queued save finishes later, and the busy
 * indicator waits for both. InitSearchPanel must run before the search commands or preset manager
 * are used, and subclasses supply drop, flag, delete, cue and overlay behavior through the
 * abstract members.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Subjects;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;
using Pelberia.Client.Skia.Services;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia.Threading;
using Serilog;
using Pelberia.Data;
using DynamicData.Kernel;
using ReactiveUI;
using Avalonia.Input;
using Pelberia.Controls;
using Pelberia.Editor.ViewModel.Abstract;
using LanvaLix;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Mvvm;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Infrastructure.Events;
using System.Windows;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Client.Skia;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.Infrastructure.Services;
using Pelberia.Editor.Infrastructure.Services.Sports;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Infrastructure.Extensions;
using LanvaLix.Editor;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.Services.Sports;
using Pelberia.Client;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Utilities;
using System.Collections.Concurrent;

namespace Pelberia.Editor.ViewModel.Panels;

public abstract partial class ContentPanelBaseViewModel : EditDataPanelBaseViewModel<CustomerClipRowBaseViewModel>, IEditViewSearchPanelViewModel, ISearchPanelFilterHost, IComponentWithParentDialog
{
    /// <summary>
    /// Backing subject for NewRowsObservable; callers outside get only the observable side.
    /// </summary>
    private Subject<CustomerClipRowBaseViewModel[]> _newRowsObservable;

    private bool _isPlaybackPanel;

    private readonly ILiveCaptureStateService _liveCaptureStateService;
    private readonly IAutoSavedEditRegistry _autoSavedEditRegistry;
    private readonly IEditRelatedDataHelper _editRelatedDataHelper;
    private readonly IStatsReportingService _statsReportingService;

    /// <summary>
    /// Index into Views; SelectedView maps it back to a view.
    /// </summary>
    private int _selectedViewIndex;
    private bool _canUpdateClipCount;
    private ulong _totalDuration;
    private BulkTextOverlaySelectionViewModel _bulkTextOverlaySelection;
    private bool _isAddSlideInProgress;
    private bool _disposed;

    public abstract bool AreSelectedClipsFlagged { get; }

    protected abstract void OnClipArrangementChanged(CustomerClipOperation clipOperation);

    public abstract Task AcceptDrop(DropData dropData, ItemsSelectionData<CustomerClipRowBaseViewModel> data);

    public abstract bool CanAcceptDrop(ItemsSelectionData<CustomerClipRowBaseViewModel> draggedData, DropData dropData);

    protected abstract IEnumerable<CustomerClipRowBaseViewModel> GetClipsToToggleFlag(bool newState);

    public abstract bool CanToggleFlagClips();

    protected abstract IEnumerable<CustomerClipRowBaseViewModel> GetClipsToAddTextOverlay();

    protected abstract bool CanAddTextOverlay();

    public abstract bool CanDeleteClips();

    protected abstract Task DeleteClips(IReadOnlyCollection<CustomerClipRowBaseViewModel> clipsToDelete);

    protected abstract IEnumerable<CustomerClipRowBaseViewModel> GetClipsForCue();

    protected abstract IEnumerable<CustomerClipRowBaseViewModel> GetClipsForMarkAsUnwatched();

    public IDelegateCommand CopyClipsCommand { get; private set; }

    public IAsyncCommand PasteClipsCommand { get; private set; }

    public IAsyncCommand DuplicateClipsCommand { get; private set; }

    /// <summary>
    /// Looked up from the container on every access instead of being held in a field, so whichever
    /// instance the container returns at that moment is used.
    /// </summary>
    private IClipRowsClipboard ClipRowsClipboard => InfrastructureBroker.Container.GetService<IClipRowsClipboard>();

    public virtual bool ShowsClipboardInContextMenus => false;

    /// <summary>
    /// Copy needs only a selection; unlike paste and duplicate, it does not check CanEdit.
    /// </summary>
    protected virtual bool CanCopyClips() => SelectedItems.Count > 0;

    /// <summary>
    /// Depends on clipboard state shared outside this panel, so the paste command has to be
    /// invalidated whenever the clipboard changes, as CopySelectedClips does.
    /// </summary>
    protected virtual bool CanPasteClips() => CanEdit && ClipRowsClipboard.HasClips;

    protected virtual bool CanDuplicateClips() => CanEdit && HasSelection;

    /// <summary>
    /// Filters ItemsProxy by membership in SelectedItems, so rows come back in grid order rather
    /// than selection order. Selecting the row at index 4 and then the one at index 1 yields [row
    /// 1, row 4].
    /// </summary>
    protected virtual CustomerClipRowBaseViewModel[] GetSelectedRowsInOrder() =>
        ItemsProxy.Where(SelectedItems.Contains).ToArray();

    protected virtual ClipPasteTarget GetClipPasteTarget() =>
        new(GetPasteInsertPosition());

    /// <summary>
    /// Returns true only when the key maps to a clipboard action whose guard passes. A failed when
    /// guard falls through to default and leaves the key unhandled. Paste and duplicate are started
    /// without awaiting, and their errors are only logged.
    /// </summary>
    protected bool TryHandleClipboardAction(ActionKeys action)
    {
        switch (action)
        {
            case ActionKeys.Copy when CanCopyClips():
                return ReactiveViewModel.InvokeAsHandled(CopySelectedClips);
            case ActionKeys.Paste when CanPasteClips():
                return ReactiveViewModel.InvokeAsHandled(() => PasteClipsAsync().Forget(e => Log.Error(e, "Paste error")));
            case ActionKeys.Duplicate when CanDuplicateClips():
                return ReactiveViewModel.InvokeAsHandled(() => DuplicateSelectedClipsAsync().Forget(e => Log.Error(e, "Duplicate error")));
            default:
                return false;
        }
    }

    /// <summary>
    /// Places pasted rows after the selected row that is lowest in the grid. With selected rows at
    /// indices 2 and 5, Max gives 5 and the result is After(5). With no selection, DefaultIfEmpty
    /// supplies -1 so Max does not throw on an empty sequence, and the result is AfterAll.
    /// </summary>
    protected virtual InsertPosition GetPasteInsertPosition()
    {
        var lastSelectedIndex = SelectedItems
            .Select(item => ItemsProxy.IndexOf(item))
            .DefaultIfEmpty(-1)
            .Max();

        return lastSelectedIndex >= 0
            ? InsertPosition.After(lastSelectedIndex)
            : InsertPosition.AfterAll;
    }

    protected void CopySelectedClips()
    {
        var selectedRows = GetSelectedRowsInOrder();
        if (selectedRows.Length == 0)
        {
            return;
        }

        // After storing the transient-edit states, the paste command is invalidated so its
        // can-execute, which reads ClipRowsClipboard.HasClips, is evaluated again.
        ClipRowsClipboard.SetClips(selectedRows.Select(GetClipStateForTransientEdit).ToArray());
        this.InvalidateCommands(PasteClipsCommand);
    }

    /// <summary>
    /// Yields nothing when the panel opts out through ShowsClipboardInContextMenus;
    /// GetClipboardMenuItems itself makes no such check.
    /// </summary>
    public IEnumerable<ContextMenuItemViewModel> GetContextMenuClipboardItems(Action closeBeforeExecute)
    {
        if (!ShowsClipboardInContextMenus)
        {
            return [];
        }

        return GetClipboardMenuItems(closeBeforeExecute);
    }

    /// <summary>
    /// Lazy iterator: the can-execute checks run only when the caller enumerates. Each enumeration
    /// builds new wrapped commands that call closeBeforeExecute before the real command.
    /// </summary>
    public IEnumerable<ContextMenuItemViewModel> GetClipboardMenuItems(Action? closeBeforeExecute = null)
    {
        if (CanCopyClips())
        {
            var copyCommand = CopyClipsCommand.CreateCommandWithBeforeAction(MvvmManager, closeBeforeExecute);
            yield return new ContextMenuItemViewModel(Strings.Copy, copyCommand, hotKey: SystemHotKeys.Copy) { IconResourceName = "Copy20" };
        }

        if (CanPasteClips())
        {
            var pasteCommand = PasteClipsCommand.CreateAsyncCommandWithBeforeAction(closeBeforeExecute);
            yield return new ContextMenuItemViewModel(Strings.Paste, pasteCommand, hotKey: SystemHotKeys.Paste) { IconResourceName = "Paste20" };
        }

        if (CanDuplicateClips())
        {
            var duplicateCommand = DuplicateClipsCommand.CreateAsyncCommandWithBeforeAction(closeBeforeExecute);
            yield return new ContextMenuItemViewModel(Strings.Duplicate, duplicateCommand, hotKey: SystemHotKeys.Duplicate) { IconResourceName = "Duplicate20" };
        }
    }

    /// <summary>
    /// Each clipboard state is cloned before insertion, and the clones are what get inserted. Paste
    /// is the only path that may offer to create a new group.
    /// </summary>
    protected async Task PasteClipsAsync()
    {
        if (!CanPasteClips())
        {
            return;
        }

        var clipsToPaste = ClipRowsClipboard.Clips
            .Select(clip => (CustomerClipState)clip.Clone(true))
            .ToArray();

        await InsertClipCopiesWithEditFeedbackAsync(clipsToPaste, true);
    }

    /// <summary>
    /// True when the target asks for a new group and the clips do not already start with a group.
    /// Only the first clip is checked, so [group, clip] never creates one while [clip, group] does.
    /// </summary>
    private static bool CreatesNewGroup(ClipPasteTarget target, CustomerClipState[] clips) =>
        target.NewGroupTitle != null && (clips.Length == 0 || !clips[0].Data.CustomerClip.IsGroup);


    /// <summary>
    /// Shows the group slide dialog seeded with the default title and the configured group
    /// duration. A chosen duration is saved as the group default before returning. An empty result
    /// means the dialog was cancelled.
    /// </summary>
    private async Task<Optional<AutoTitleEditResult>> AskForNewGroupAsync(string defaultTitle)
    {
        var duration = Options.Current.SlideOptions.GetDuration(isGroup: true);

        var param = AutoTitleEditParam.CreateForSlide(defaultTitle, null, duration, isGroup: true, showDuration: true);
        var groupInfoOption = await ShowAutoTitleDialog(param, Strings.AddGroupTextSlide, showCopies: false);

        if (groupInfoOption.HasValue && groupInfoOption.Value.Duration.HasValue)
        {
            await SaveSlideDurationAsync(groupInfoOption.Value.Duration.Value, isGroup: true);
        }

        return groupInfoOption;
    }

    /// <summary>
    /// Clones the row models in grid order and returns early when nothing is selected. Unlike
    /// paste, it never asks for a new group.
    /// </summary>
    protected async Task DuplicateSelectedClipsAsync()
    {
        var selectedClips = GetSelectedRowsInOrder()
            .Select(clip => (CustomerClipState)clip.GetModel().Clone(true))
            .ToArray();

        if (selectedClips.Length == 0)
        {
            return;
        }

        await InsertClipCopiesWithEditFeedbackAsync(selectedClips, false);
    }

    private async Task InsertClipCopiesWithEditFeedbackAsync(CustomerClipState[] clips, bool askForNewGroup)
    {
        // The busy indicator stays up until the save ends. Save errors are logged here and not
        // rethrown.
        await Busy.Run(async _ =>
        {
            // The outer await ends once rows are in the grid, or once the group dialog is
            // cancelled; its result is the queued save.
            var persistTask = await InsertClipCopiesIntoGridAsync(clips, askForNewGroup);

            try
            {
                await persistTask;
            }
            catch (Exception error)
            {
                Log.Error(error, "Paste error");
            }
        }, Strings.ProcessingClips);
    }

    /// <summary>
    /// Returns a task of a task: the outer one completes when rows are inserted and selected, and
    /// the inner one is the queued save. Empty input or a cancelled group dialog inserts nothing
    /// and returns an already completed inner task.
    /// </summary>
    private async Task<Task> InsertClipCopiesIntoGridAsync(CustomerClipState[] clips, bool askForNewGroup)
    {
        if (clips.Length == 0)
        {
            return Task.CompletedTask;
        }

        // The target is computed once; the dialog can replace its title but not its position.
        var target = GetClipPasteTarget();
        if (askForNewGroup && CreatesNewGroup(target, clips))
        {
            var groupInfoOption = await AskForNewGroupAsync(target.NewGroupTitle!);
            if (!groupInfoOption.HasValue)
            {
                return Task.CompletedTask;
            }

            // A title entered in the dialog names the group slide; left unchanged, the default stays.
            target = target with { NewGroupTitle = groupInfoOption.Value.ContentTitle.ValueOrDefault() ?? target.NewGroupTitle };
        }

        // When a new group is created, one group slide row with the target title is inserted and
        // the copied clips get no rows here. Otherwise each clip becomes a row bound to Edit.
        // Either way rows is non-empty, so rows[^1] below is valid.
        CustomerClipRowBaseViewModel[] rows = CreatesNewGroup(target, clips)
            ? [CreateRow(target.Position, target.NewGroupTitle!, string.Empty, true)]
            : clips.Select(clip => RowFactory.Create(clip, Edit)).ToArray();

        // The order returned from before the insert is passed to persistence later.
        var orderBeforeInsert = await InsertRowsIntoGridAsync(target.Position, false, rows);

        // The last added row becomes the selected item so it leads the selection, and the others
        // are added after it.
        SetSelectedItem(rows[^1]);
        // With rows [A, B, C], C becomes the selected item and then A and B are added.
        foreach (var row in rows[..^1])
        {
            SelectedItems.Add(row);
        }

        // Hook for subclasses, awaited before persistence is queued; the base implementation does
        // nothing.
        await OnClipCopiesInsertedAsync(rows);

        // Errors inside the save are caught and logged so a failed save does not fault the chain.
        // On success the rows are selected again, because the grid may have changed while saving.
        return QueuePersistence(async () =>
        {
            try
            {
                await PersistInsertedRowsAsync(rows, orderBeforeInsert);
                SelectPastedRows(rows);
            }
            catch (Exception error)
            {
                Log.Error(error, "Paste error");
            }
        });
    }

    protected virtual Task OnClipCopiesInsertedAsync(IReadOnlyList<CustomerClipRowBaseViewModel> rows) => Task.CompletedTask;

    /// <summary>
    /// Chains saves so each one starts after the previous one. If the tail finished successfully,
    /// the new save starts right away. Otherwise it runs as a continuation of the tail whatever the
    /// tail's outcome (TaskContinuationOptions.None), on the current synchronization context, and
    /// Unwrap returns the save's own task. TaskScheduler.FromCurrentSynchronizationContext throws
    /// when no context is set, so a call made while a save is pending needs a thread with one.
    /// </summary>
    private Task QueuePersistence(Func<Task> persist)
    {
        var tail = _persistenceTail.IsCompletedSuccessfully
            ? persist()
            : _persistenceTail.ContinueWith(
                _ => persist(),
                CancellationToken.None,
                TaskContinuationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();

        // The new save becomes the tail even while it is still running, so the next call waits for
        // it.
        _persistenceTail = tail;
        return tail;
    }

    /// <summary>
    /// Drops rows that are no longer in ItemsProxy, then selects the rest with the last one as the
    /// selected item. If none remain, the selection is left as it is.
    /// </summary>
    private void SelectPastedRows(IReadOnlyList<CustomerClipRowBaseViewModel> rows)
    {
        var stillPresent = rows
            .Where(row => ItemsProxy.Contains(row))
            .ToArray();

        if (stillPresent.Length == 0)
        {
            return;
        }

        SetSelectedItem(stillPresent[^1]);
        foreach (var row in stillPresent[..^1])
        {
            SelectedItems.Add(row);
        }
    }
    /// <summary>
    /// Gets or sets the collection of columns that define how playlist content is displayed and interacted with in the
    /// user interface.
    /// </summary>
    [Reactive]
    public partial IEnumerable<BasePlaylistViewColumn>? PlaylistColumns { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether the search bar is visible in the user interface.
    /// </summary>
    [Reactive]
    public partial bool IsSearchBarVisible { get; set; }

    /// <summary>
    /// Materializes playlist-column filter predicates into user filters. Panels with grid column filters set this.
    /// </summary>
    [Reactive]
    public partial Action? MaterializeSearchPanelColumnFilters { get; set; }

    /// <summary>
    /// Gets the command that toggles the visibility of the search bar.
    /// </summary>
    public ICommand ToggleSearchBarCommand { get; private set; }

    /// <summary>
    /// Gets the command that applies the search text filter.
    /// </summary>
    public ICommand FilterCommand { get; private set; }

    /// <summary>
    /// Gets the view model that manages presets for the search panel.
    /// </summary>
    public SearchPanelFilterManageViewModel SearchPanelFilterManage { get; private set; }

    ICommand IEditViewSearchPanelViewModel.ClearAllColumnFiltersCommand => ClearAllColumnFiltersCommand;

    /// <summary>
    /// Falls back to an empty key when there is no user, no current user or no default sport.
    /// </summary>
    string ISearchPanelFilterHost.SportScopeKey => User?.Current?.DefaultSport?.Name ?? string.Empty;

    SearchPanelFilterSnapshot ISearchPanelFilterHost.CaptureCurrent() =>
        SearchPanelFilterSnapshot.FromFilterCollection(Filters);

    /// <summary>
    /// Column filters are materialized first so their predicates exist in Filters before the
    /// snapshot is written into it. Panels that leave the delegate null skip that step.
    /// </summary>
    void ISearchPanelFilterHost.ApplySnapshot(SearchPanelFilterSnapshot snapshot)
    {
        MaterializeSearchPanelColumnFilters?.Invoke();
        SearchPanelFilterSnapshot.ApplyToFilterCollection(Filters, snapshot);
    }

    /// <summary>
    /// Emits a Unit on every change of AppliedFilterValues, and also once on subscription, because
    /// WhenAnyValue starts with the current value.
    /// </summary>
    IObservable<Unit> ISearchPanelFilterHost.FilterStateChanged =>
        this.WhenAnyValue(x => x.AppliedFilterValues).Select(_ => Unit.Default);

    /// <summary>
    /// Must run before ToggleSearchBarCommand, FilterCommand or SearchPanelFilterManage are used,
    /// because they are assigned only here. Filters gets an items source that reads ItemsProxy on
    /// each call, so later changes to the rows are seen.
    /// </summary>
    protected void InitSearchPanel(ISearchPanelFilterPresetRepository searchPanelFilterPresetRepository)
    {
        ArgumentNullException.ThrowIfNull(searchPanelFilterPresetRepository);

        Filters.Reset(new DelegateItemsSource(() => ItemsProxy));

        ToggleSearchBarCommand = MvvmManager.CreateCommand(() =>
        {
            IsSearchBarVisible = !IsSearchBarVisible;
        });

        FilterCommand = MvvmManager.CreateCommand(ApplySearchText);

        // Shows the search bar whenever non-empty filter values are applied; clearing them does
        // not hide it again. The subscription ends when Disposables is disposed.
        this
            .WhenAnyValue(x => x.AppliedFilterValues)
            .Where(x => x != null && x.Any())
            .Subscribe(_ =>
            {
                IsSearchBarVisible = true;
            })
            .DisposeWith(Disposables);

        // Gets this panel as its ISearchPanelFilterHost, so presets are captured and applied
        // through the explicit interface members above; its disposal is tied to Disposables.
        SearchPanelFilterManage = new SearchPanelFilterManageViewModel(
            this,
            searchPanelFilterPresetRepository,
            DialogService,
            InfrastructureBroker);
        Disposables.Add(SearchPanelFilterManage);
    }

    protected virtual void ApplySearchText()
    {
        DoFilter();
    }

    /// <summary>
    /// FilterText and PlaylistColumns are read each time the returned predicate runs, not when the
    /// predicate is built.
    /// </summary>
    protected override Func<CustomerClipRowBaseViewModel, bool> GetFilter()
    {
        return clip =>
        {
            if (string.IsNullOrEmpty(FilterText))
            {
                return true;
            }

            if (PlaylistColumns is null)
            {
                return true;
            }

            // When search text is present, rows that cannot supply column values are hidden rather
            // than shown.
            if (clip is not IPlaylistViewColumnContent content)
            {
                return false;
            }

            // A row matches when any column's converted value is a non-empty string for which
            // AnyWordStartsWith returns true against FilterText. Converted values that are not
            // strings are ignored.
            return PlaylistColumns.Select(x => x
                    .GetConvertedValue(content, true, InfrastructureBroker.Container))
                .OfType<string>()
                .Where(s => !string.IsNullOrEmpty(s)).Any(s => s.AnyWordStartsWith(FilterText));
        };
    }

    internal IObservable<CustomerClipRowBaseViewModel[]> NewRowsObservable => _newRowsObservable;

    protected IScopeAccessProvider ScopeAccess { get; }

    protected BusyDispatcher Busy { get; }

    public IUserContext User { get; }

    protected IOptionsProvider Options { get; }

    protected IUserConfigurationService Configuration { get; }

    protected IMvvmManager MvvmManager { get; }

    protected ISyncJobsRegistry SyncJobsRegistry { get; }

    protected IMediaPlayerStateProvider PlayerState { get; }

    protected IMediaPlayerCurrentItemService MediaPlayerCurrentItem { get; }

    internal ISchedulerProvider SchedulerProvider { get; }

    protected IContentHelper ContentHelper { get; }

    protected ISportsContentAdapterFactory SportsContentAdapterFactory { get; }

    protected IFileSystemHelper FileSystemHelper { get; }

    protected IAutoTitleService AutoTitleService { get; }

    protected ITaggingCommander TaggingCommander { get; }

    protected IJobProgressManager JobProgressManager { get; }

    protected IPlaybackContent? CurrentPlaybackContent { get; private set; }

    protected IMessagingService MessagingService { get; }

    public ObservableCollectionEx<PlaylistView> Views { get; }

    public int SelectedViewIndex
    {
        get => _selectedViewIndex;
        set => this.RaiseAndSetIfChanged(ref _selectedViewIndex, value);
    }

    /// <summary>
    /// False when there is no PanelManager.
    /// </summary>
    protected bool IsPlayingActiveEdit => PanelManager?.IsPlayingActiveEdit(GetDescriptor()) == true;

    public ulong TotalDuration
    {
        get => _totalDuration;
        set => this.RaiseAndSetIfChanged(ref _totalDuration, value);
    }

    /// <summary>
    /// Null when the index is at or past the end of Views; for example, index 2 with two views
    /// gives null.
    /// </summary>
    public PlaylistView SelectedView => _selectedViewIndex >= Views.Count ? null : Views[_selectedViewIndex];


    public IDelegateCommand CreateCustomerEditCommand { get; }

    public IDelegateCommand ExportEditCommand { get; }

    public IDelegateCommand ToggleFlagClipsCommand { get; }

    public IDelegateCommand<CuePosition> CueCommand { get; }

    public IAsyncCommand MarkAsUnwatchedCommand { get; }

    public IAsyncCommand AddTitleSlideCommand { get; set; }

    public IAsyncCommand AddTitleSlideFromFileCommand { get; set; }

    public IAsyncCommand AddGroupTitleSlideCommand { get; }

    public IAsyncCommand AddGroupSlideFromFileCommand { get; }

    public IDelegateCommand NewMessageCommand { get; }

    public IDelegateCommand OpenMessagingUnavailableCommand { get; }

    public Pelberia.Editor.Services.Interfaces.IAppActionToolTipProvider ToolTipProvider => AppBroker.AppActionToolTipProvider;

    public HotKey? AddTitleSlideHotKey => AppBroker.AppActionService.TryGetHotkeyForAppAction(ActionKeys.AddSlide);

    /// <summary>
    /// Column overlays need edit rights, a panel that is not transient and an overlay provider.
    /// </summary>
    public bool CanColumnTextOverlay => CanEdit && !IsTransient && EditBulkTextOverlaysProvider != null;

    public bool HasShareEditPermission => ScopeAccess.EditsSharing;

    /// <summary>
    /// Sharing needs the permission, an edit with a non-empty id, and ownership or read-write
    /// sharing for the current user.
    /// </summary>
    public bool CanShareEdits =>
        HasShareEditPermission &&
        !string.IsNullOrEmpty(Edit?.Data.Id) &&
        IsOwnedByOrSharedAsReadWriteForCurrentUser;

    /// <summary>
    /// Sharing by email skips the ownership check that CanShareEdits makes.
    /// </summary>
    public bool CanShareEditsViaEmail =>
        HasShareEditPermission &&
        !string.IsNullOrEmpty(Edit?.Data.Id);

    private IBulkTextOverlayService BulkTextOverlayService { get; }

    protected ITextOverlayCanvasSaver TextOverlayCanvasSaver { get; }

    public BulkTextOverlaySelectionViewModel BulkTextOverlaySelection
    {
        get => _bulkTextOverlaySelection;
        set => this.RaiseAndSetIfChanged(ref _bulkTextOverlaySelection, value);
    }

    protected EditBulkTextOverlaysProvider? EditBulkTextOverlaysProvider { get; private set; }


    public bool IsAddSlideInProgress
    {
        get => _isAddSlideInProgress;
        private set => this.RaiseAndSetIfChanged(ref _isAddSlideInProgress, value);
    }
}
