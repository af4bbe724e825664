/*
 * Backs a scrollable list panel whose items live in a DynamicData source list, which is mirrored
 * both as a plain array snapshot and as a bindable collection wrapped in a ListProxy that the view
 * and navigation work on. It tracks a single selected item, a multi-item selection collection, and
 * a separate playback item, and keeps the selection following playback until the user picks
 * something else. Column filters and search text feed an applied-filter list, a clear-all command,
 * and a combined "search or filter active" flag. Subclasses supply the selection-change reaction
 * and the row filter, and call DoFilter, PlayNext/PlayPrevious and WithBusy.
 */
using System.Linq;
using DynamicData;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Formatters;
using ReactiveUI.Validation.Helpers;
using Splat;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Utilities;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels;

public abstract partial class PanelBaseViewModel<T> : Abstract.PanelBaseViewModel, IScrollablePanelWithSelection<T> where T : class
{
    #region Fields

    /// <summary>
    /// Derived from SelectedItems.Count, so it is true only when exactly one row is selected.
    /// </summary>
    private readonly ObservableAsPropertyHelper<bool> _isSingleSelectedItem;
    protected internal readonly ISourceList<T> ItemsSourceList;
    private T? _playbackItem;
    private T? _previousPlaybackItem;

    private T? _selectedItem;
    /// <summary>
    /// Re-entrancy counter for the SelectedItem setter; only a set that raises it from 0 to 1 takes
    /// effect.
    /// </summary>
    private int _selectedItemLock;
    private bool _isLoading;
    /// <summary>
    /// One refresh subscription per filter view model, so a filter added twice is subscribed once
    /// and can be disposed when it leaves the collection.
    /// </summary>
    private readonly Dictionary<PropertyFilterViewModel, IDisposable> _appliedFilterRefreshSubscriptions = [];

    /// <summary>
    /// Set only when the selected item is removed from the list while it was the single selection.
    /// </summary>
    protected T? LastSingleUnselectedItem;

    #endregion

    protected PanelBaseViewModel(PanelPlacement placement, AppBroker appBroker,
        InfrastructureBroker infrastructureBroker)
        : base(placement, appBroker, infrastructureBroker)
    {
        // The panel starts in the loading state; WhenAnyValue on IsLoading later reports this
        // initial true to OnIsLoadingChanged.
        _isLoading = true;
        Filters = [];
        
        ItemsSourceList = new SourceList<T>().DisposeWith(Disposables);

        // Items is refreshed before Bind applies the change set, so the snapshot is already
        // current when the bound collection changes; 25 is DynamicData's reset threshold, above
        // which the binding resets instead of applying changes one by one.
        ItemsSourceList
            .Connect()
            .Do(_ => Items = ItemsSourceList.Items.ToArray())
            .Bind(out var itemsBindable, 25)
            .Subscribe()
            .DisposeWith(Disposables);

        // Seeds the snapshot so Items is not null before the first change set arrives.
        Items = ItemsSourceList.Items.ToArray();
        ItemsProxy = new ListProxy<T>(itemsBindable, infrastructureBroker.SchedulerProvider.MainThread);

        SelectedItems = new ObservableCollectionEx<T>(appBroker.Dispatcher);
        AppliedFilterValues = [];
        _isSingleSelectedItem = this.WhenAnyValue(x => x.SelectedItems.Count)
            .Select(count => count == 1)
            .ToProperty(this, x => x.IsSingleSelectedItem, scheduler: infrastructureBroker.SchedulerProvider.MainThread);

        // Removals are handled on the main thread so selection cleanup runs where the selection
        // collection is used.
        ItemsSourceList.Connect()
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .OnItemRemoved(Items_ItemRemoved)
            .Subscribe()
            .DisposeWith(Disposables);

        SelectedItems
            .CollectionChangedNotificationStream()
            .Subscribe((args) => OnSelectedItemsChanged())
            .DisposeWith(Disposables);

        this.PropertyChangedNotificationStream()
            .Subscribe(propertyName => OnPropertyChanged(propertyName))
            .DisposeWith(Disposables);

        // Because SyncSelectionWithPlayback suspends notifications while it selects the playback
        // item, only selections made elsewhere reach this check and can turn syncing off.
        this.WhenAnyValue(vm => vm.SelectedItem)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(selectedItem =>
            {
                if (selectedItem is not null && !ReferenceEquals(selectedItem, PlaybackItem))
                {
                    //User selected a different item, cannot sync playback anymore
                    CanSyncSelectionWithPlayback = false;
                }

                OnSelectedItemChanged();
            })
            .DisposeWith(Disposables);

        this.WhenAnyValue(vm => vm.IsLoading)
            .Subscribe(value => OnIsLoadingChanged(value))
            .DisposeWith(Disposables);

        ClearAllColumnFiltersCommand = InfrastructureBroker.MvvmManager.CreateCommand(
            DoClearAllColumnFilters,
            () => HasActiveColumnFilters);

        Filters.FilterApplied += OnFiltersFilterApplied;
        Filters.CollectionChanged += OnFiltersCollectionChanged;
        // Unhooks the collection events and disposes every per-filter subscription when the
        // panel's disposables are disposed.
        Disposables.Add(System.Reactive.Disposables.Disposable.Create(() =>
        {
            Filters.FilterApplied -= OnFiltersFilterApplied;
            Filters.CollectionChanged -= OnFiltersCollectionChanged;
            DetachAllAppliedFilterRefreshSubscriptions();
        }));

        // Whitespace-only search text counts as no search, so the flag is true only with real text
        // or at least one applied column value.
        this.WhenAnyValue(vm => vm.FilterText)
            .Select(text => !string.IsNullOrWhiteSpace(text))
            .CombineLatest(this.WhenAnyValue(vm => vm.HasActiveColumnFilters), (hasSearchText, hasColumnFilters) => hasSearchText || hasColumnFilters)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(isActive => IsSearchOrFilterActive = isActive)
            .DisposeWith(Disposables);
    }

    private void OnFiltersFilterApplied(object? sender, EventArgs e)
    {
        RefreshAppliedFilterState();
    }

    private void OnFiltersCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Added filters are subscribed and removed ones unsubscribed; a change carrying both lists
        // does both.
        if (e.NewItems is not null)
        {
            foreach (PropertyFilterViewModel filter in e.NewItems)
            {
                AttachAppliedFilterRefreshSubscription(filter);
            }
        }

        if (e.OldItems is not null)
        {
            foreach (PropertyFilterViewModel filter in e.OldItems)
            {
                DetachAppliedFilterRefreshSubscription(filter);
            }
        }
    }

    private void AttachAppliedFilterRefreshSubscription(PropertyFilterViewModel filter)
    {
        if (_appliedFilterRefreshSubscriptions.ContainsKey(filter))
        {
            return;
        }

        // WhenAnyValue also emits the current Filter value, so attaching a filter schedules a
        // refresh as well.
        _appliedFilterRefreshSubscriptions[filter] = filter
            .WhenAnyValue(f => f.Filter)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(_ => RefreshAppliedFilterState());
    }

    private void DetachAppliedFilterRefreshSubscription(PropertyFilterViewModel filter)
    {
        // Removing and disposing in one step makes a second detach of the same filter a no-op.
        if (_appliedFilterRefreshSubscriptions.Remove(filter, out var subscription))
        {
            subscription.Dispose();
        }
    }

    private void DetachAllAppliedFilterRefreshSubscriptions()
    {
        foreach (var subscription in _appliedFilterRefreshSubscriptions.Values)
        {
            subscription.Dispose();
        }

        _appliedFilterRefreshSubscriptions.Clear();
    }

    private void RefreshAppliedFilterState()
    {
        // The query is deferred, so Any() and every later enumeration rebuild the
        // AppliedFilterInfo objects and their commands from the current filter state.
        AppliedFilterValues = CreateAppliedFilterValues();
        HasActiveColumnFilters = AppliedFilterValues.Any();
        this.InvalidateCommand(ClearAllColumnFiltersCommand);
        // Any change to the applied filters scrolls the panel back to the first visible item.
        ScrollToTop();
    }

    private IEnumerable<AppliedFilterInfo> CreateAppliedFilterValues()
    {
        // Example: a filter with value A in state Excluded and value B in state None yields one
        // entry for A, labelled with the column header and flagged as excluded; filters whose
        // Filter is null contribute nothing.
        return Filters
            .Where(f => f.Filter is not null)
            .SelectMany(f => f.AllValues
                .Where(v => v.State != FilterSelectionState.None)
                .Select(v => new AppliedFilterInfo(
                    v,
                    f.ColumnHeaderName,
                    InfrastructureBroker.MvvmManager.CreateCommand(() =>
                    {
                        // The entry's command removes just this value from its filter and
                        // reapplies that filter, which in turn raises another refresh.
                        v.State = FilterSelectionState.None;
                        f.Apply();
                    }),
                    v.State == FilterSelectionState.Excluded)));
    }

    #region Properties

    /// <summary>
    /// A copy taken on each source-list change, so it can be enumerated while the list changes.
    /// </summary>
    protected internal virtual IReadOnlyList<T> Items { get; private set; }

    /// <summary>While set, a new selected item raises no change notification.</summary>
    protected bool SuspendSelectedItemNotifications { get; set; }

    public ListProxy<T> ItemsProxy { get; }

    public T? SelectedItem
    {
        get => _selectedItem;
        set
        {
            // Stores the value silently: no property-changed notification, so
            // OnSelectedItemChanged and the playback-sync check do not run.
            if (SuspendSelectedItemNotifications)
            {
                _selectedItem = value;
                return;
            }

            // A set made while another set is still raising its notification, for example from a
            // subscriber or another thread, sees a count above 1 and is dropped.
            var isGoodToGo = Interlocked.Increment(ref _selectedItemLock) == 1;
            try
            {
                if (isGoodToGo)
                {
                    this.RaiseAndSetIfChanged(ref _selectedItem, value);
                }
            }
            finally
            {
                // Decrementing in finally keeps the counter balanced even when a notification
                // handler throws.
                Interlocked.Decrement(ref _selectedItemLock);
            }
        }
    }

    public void SetSelectedItem(T item)
    {
        // Selection is always reset first; the item is selected only if it is in the visible proxy
        // list, otherwise SelectedItem becomes null.
        SelectedItems.Clear();
        
        if(item is not null && ItemsProxy.Contains(item))
        {
            SelectedItems.Add(item);
            SelectedItem = item;
        }
        else
        {
            SelectedItem = default;
        }
    }

    public bool CanSyncSelectionWithPlayback { get; protected set; }

    protected internal T? PlaybackItem
    {
        get => _playbackItem;
        set
        {
            // Remembering the previous value lets RequestReplayIfPossible detect that the same
            // item was set as playback item twice in a row.
            _previousPlaybackItem = _playbackItem;
            _playbackItem = value;
        }
    }

    public virtual bool HasSelection => SelectedItems.Count > 0;
    
    protected bool IsSingleSelectedItem => _isSingleSelectedItem.Value;

    public virtual bool IsPlaying => PlaybackItem is not null;

    public bool IsLoading
    {
        get => _isLoading;
        set => this.RaiseAndSetIfChanged(ref _isLoading, value);
    }

    public ObservableCollectionEx<T> SelectedItems { get; }

    #endregion

    #region filter properties

    [Reactive]
    public partial string FilterText { get; set; }

    #endregion

    #region Events

    public event Action<T>? ScrollIntoView;

    public event Action<IEnumerable<T>>? AnimateNewItems;

    public event Action? InvalidateVisual;
    #endregion

    #region Filters

    public FilterViewModelCollection Filters { get; }

    [Reactive]
    public partial IEnumerable<AppliedFilterInfo> AppliedFilterValues { get; private set; }

    [Reactive]
    public partial bool HasActiveColumnFilters { get; private set; }

    [Reactive]
    public partial bool IsSearchOrFilterActive { get; private set; }

    public IDelegateCommand ClearAllColumnFiltersCommand { get; }

    #endregion

    #region Abstract members

    protected virtual void OnPropertyChanged(string propertyName)
    {
        //nothing by default
    }

    /// <summary>
    /// If the removed item was the single selection it is kept in LastSingleUnselectedItem before
    /// SelectedItem is cleared; it is then also taken out of the multi-selection.
    /// </summary>
    private void Items_ItemRemoved(T oldItem)
    {
        if (ReferenceEquals(SelectedItem, oldItem))
        {
            if (SelectedItems.Count == 1)
            {
                LastSingleUnselectedItem = oldItem;
            }

            SelectedItem = default;
        }
            
        if(SelectedItems.Contains(oldItem))
            SelectedItems.Remove(oldItem);
    }
    protected abstract void OnSelectedItemsChanged();

    protected virtual void OnSelectedItemChanged()
    {
        SelectedItemChanged?.Invoke(SelectedItem);
    }
    public event Action<T?>? SelectedItemChanged;

    protected virtual void OnIsLoadingChanged(bool newValue)
    {
    }

    /// <summary>
    /// Selection and playback are cleared before the source list is emptied.
    /// </summary>
    public virtual void Clear(bool isClosing = true)
    {
        SelectedItems.Clear();
        SelectedItem = default(T);
        PlaybackItem = default(T);
        ItemsSourceList.Clear();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (disposing)
        {
            // Items are copied first, then each one implementing IDisposable is disposed; Clear
            // runs whether or not disposing is true.
            foreach (var disposable in Items.SafeToArray().OfType<IDisposable>())
            {
                disposable.Dispose();
            }
        }

        Clear();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Wraps around: with 5 items, index 4 gives (4 + 1 + 5) % 5 = 0, and -1 (item not found) gives
    /// 0; with one or no items the index is returned unchanged.
    /// </summary>
    protected virtual int GetNextItemIndex(int currentItemIndex)
    {
        var count = ItemsProxy.Count();
        if (count <= 1)
        {
            return currentItemIndex;
        }
        return (currentItemIndex + 1 + count) % count;
    }

    /// <summary>
    /// With 5 items, index 0 gives (0 - 1 + 5) % 5 = 4; an index of -1 gives 3.
    /// </summary>
    protected virtual int GetPreviousItemIndex(int currentItemIndex)
    {
        var count = ItemsProxy.Count();
        if (count <= 1)
        {
            return currentItemIndex;
        }
        return (currentItemIndex - 1 + count) % count;
    }

    /// <summary>
    /// Returns null for a null item, an item not in the visible list, or a list of one item.
    /// </summary>
    public T? GetNextItem(T? item, bool canCycleThroughItems = true)
    {
        var items = ItemsProxy;
        if (item == null)
        {
            return null;
        }

        var currentItemIndex = items.IndexOf(item);
        if (currentItemIndex < 0 || items.Count == 1)
        {
            return null;
        }

        var oldIndex = currentItemIndex;
        currentItemIndex = GetNextItemIndex(currentItemIndex);
        // Without cycling, a wrap is detected by the index not increasing: with 3 items, index 2
        // moves to 0, so null is returned.
        if(currentItemIndex <= oldIndex && !canCycleThroughItems)
        {
            return null;
        }

        Logger.Information("GetNextItem index {CurrentIndex} -> {NextIndex}", oldIndex, currentItemIndex);
        return items[currentItemIndex];
    }

    public T? GetPreviousItem(T? item, bool canCycleThroughItems = true)
    {
        var items = ItemsProxy;
        if (item == null)
        {
            return null;
        }

        var currentItemIndex = items.IndexOf(item);
        if (currentItemIndex < 0 || items.Count == 1)
        {
            return null;
        }

        var oldIndex = currentItemIndex;
        currentItemIndex = GetPreviousItemIndex(currentItemIndex);
        // Mirrors GetNextItem: with cycling off, moving back from index 0 wraps to the last index
        // and yields null.
        if(currentItemIndex >= oldIndex && !canCycleThroughItems)
        {
            return null;
        }

        Logger.Debug("GetPreviousItem index {CurrentIndex} -> {PreviousIndex}", oldIndex, currentItemIndex);
        return items[currentItemIndex];
    }

    protected virtual void PlayNext(bool initiatedByUser, bool? autoPlay = null)
    {
        MovePlaybackSelection(
            isForwardChange: true,
            validate: newIndex => ValidateNextPlaybackIndex(newIndex, ItemsProxy),
            initiatedByUser,
            autoPlay: autoPlay);
    }

    protected virtual void PlayPrevious(bool initiatedByUser, bool? autoPlay = null)
    {
        MovePlaybackSelection(
            isForwardChange: false,
            validate: newIndex => ValidatePreviousPlaybackIndex(newIndex, ItemsProxy),
            initiatedByUser,
            autoPlay: autoPlay);
    }

    public void PlayItem(T item)
    {
        OnPlaybackSelection(item);
    }

    /// <summary>
    /// Negative indexes are clamped to 0, and an index past the end wraps to the first item.
    /// </summary>
    protected virtual int ValidateNextPlaybackIndex(int next, ListProxy<T> items)
    {
        if (next < 0)
        {
            next = 0;
        }

        if (next >= items.Count())
        {
            return 0;
        }

        return next;
    }

    /// <summary>
    /// A negative index wraps to the last item.
    /// </summary>
    protected virtual int ValidatePreviousPlaybackIndex(int next, ListProxy<T> items)
    {
        if (next < 0)
        {
            next = items.Count() - 1;
        }

        if (next < 0)
        {
            return items.Count() - 1;
        }

        return next;
    }

    protected void RaiseScrollIntoView(T? item, bool select = false)
    {
        if (item is not null)
        {
            if (select)
            {
                SetSelectedItem(item);
            }
            ScrollIntoView?.Invoke(item);
        }
    }

    public void ScrollSelectedItemIntoView()
    {
        RaiseScrollIntoView(SelectedItem);
    }

    public void ScrollToTop()
    {
        RaiseScrollIntoView(ItemsProxy.FirstOrDefault());
    }

    protected void RaiseAnimateNewItems(params T[] items)
    {
        AnimateNewItems?.Invoke(items);
    }

    protected void RaiseInvalidateVisual()
    {
        InvalidateVisual?.Invoke();
    }

    protected void MovePlaybackSelection(bool isForwardChange, Func<int, int> validate, bool initiatedByUser, bool? autoPlay = null)
    {
        // Nothing moves unless something is playing.
        if(PlaybackItem is null)
            return;

        var items = ItemsProxy;

        // With a single item there is nowhere to move, so playback is cleared directly, without
        // OnPlaybackSelection and without scrolling.
        if (items.Count == 1)
        {
            //List has 1 element
            PlaybackItem = null;
            return;
        }

        var currentItemIndex = items.IndexOf(PlaybackItem);
            
        //We are currently playing. Switch to next item.
        var index = isForwardChange ? GetNextItemIndex(currentItemIndex) : GetPreviousItemIndex(currentItemIndex);
        index = validate(index);

        // An index at or beyond the count yields a null item, which OnPlaybackSelection turns into
        // clearing playback.
        var item = items.Count <= index ? null : items[index];
        Logger.Debug("MovePlaybackSelection index {CurrentIndex} -> {NewIndex} {Item}", currentItemIndex, index, item);

        OnPlaybackSelection(item, initiatedByUser, autoPlay: autoPlay);
    }

    protected virtual bool MustSyncSelectionWithPlayback()
    {
        // Selection follows playback only while the user has not picked another item and the first
        // selected item is the current playback item; == on this class-constrained T compares
        // references.
        return CanSyncSelectionWithPlayback && SelectedItems.FirstOrDefault() == PlaybackItem;
    }

    protected virtual bool SyncSelectionWithPlayback(T? item, bool forceSelection = false)
    {
        if(item is not null && (forceSelection || MustSyncSelectionWithPlayback()))
        {
            // The previous suspension state is saved and restored so nested calls keep an outer
            // suspension in place.
            var suspended = SuspendSelectedItemNotifications;
            SuspendSelectedItemNotifications = true;
            try
            {
                SetSelectedItem(item);
            }
            finally
            {
                SuspendSelectedItemNotifications = suspended;
            }

            // A forced selection re-enables syncing even if the user had broken it.
            CanSyncSelectionWithPlayback = true;
            return true;
        }
            
        return false;
    }

    protected virtual void OnPlaybackSelection(T? item, bool initiatedByUser = false, bool forceSelection = false, bool? autoPlay = null)
    {
        // Syncing must run before PlaybackItem changes, because MustSyncSelectionWithPlayback
        // compares the selection with the old playback item.
        SyncSelectionWithPlayback(item, forceSelection);
        
        PlaybackItem = item;
        RaiseScrollIntoView(PlaybackItem);
    }

    /// <summary>
    /// IsLoading is set around the task and reset in finally, so it returns to false even if the
    /// task throws.
    /// </summary>
    protected async Task WithBusy(Func<Task> busyTask)
    {
        try
        {
            await SetBusy(true);

            await busyTask();
        }
        finally
        {
            await SetBusy(false);
        }
    }

    private async Task SetBusy(bool value)
    {
        // Sets the flag directly on the dispatcher thread, otherwise marshals the set there and
        // awaits it.
        if (Dispatcher.CheckAccess())
        {
            IsLoading = value;
        }
        else
        {
            await Dispatcher.InvokeAsync(() => IsLoading = value);
        }
    }

    public void Alert(IItemWithAlert item, AlertMode mode)
    {
        switch (mode)
        {
            case AlertMode.Flash:
                // Flash turns the alert on and, 500 ms later, off again on a background task.
                AlertFlash(item);
                break;
            case AlertMode.Off:
                SendAlert(false, item);
                break;
            case AlertMode.On:
                SendAlert(true, item);
                break;
            default:
                // Any mode other than Flash, Off and On throws.
                throw new NotSupportedException($"Unknown {mode}");
        }
    }

    private void AlertFlash(IItemWithAlert item)
    {
        Task.Run(async () =>
        {
            SendAlert(true, item);
            await Task.Delay(500);
            SendAlert(false, item);
        });
    }

    private void SendAlert(bool isAlert, IItemWithAlert item)
    {
        // The item's IsAlert is changed on the dispatcher, so background callers such as
        // AlertFlash can use this.
        Dispatcher.BeginInvoke(() => item.IsAlert = isAlert);
    }

    protected bool RequestReplayIfPossible(bool initiatedByUser = false)
    {
        // A replay is possible only on a playback panel when the current playback item was also
        // the previous one, i.e. the same item was played again.
        if(PlaybackItem is null || !ReferenceEquals(PlaybackItem, _previousPlaybackItem) || !IsPlaybackPanel)
            return false;

        // Stream clips whose media mode is not Video are never replayed.
        if (PlaybackItem is StreamClipRowViewModel { MediaMode: not StreamPlaybackMode.Video })
            return false;

        if (initiatedByUser)
        {
            // A user-initiated replay first raises the event to activate the player dialog, then
            // publishes the replay action.
            EventManager.Raise<ActivatePlayerDialogEvent>();
        }

        EventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.Replay(true));
        return true;
    }

    #endregion

    #region Filter

    /// <summary>
    /// By default every item passes; subclasses narrow the visible items.
    /// </summary>
    protected virtual Func<T, bool> GetFilter() => _ => true;

    private void DoClearAllColumnFilters()
    {
        Filters.ClearAllAppliedFilters();
    }

    protected void DoFilter()
    {
        // With search text present there is no item to scroll back to; otherwise the first
        // selected item is remembered before filtering.
        var selectedItem = !string.IsNullOrWhiteSpace(FilterText) ? default(T?) : SelectedItems.FirstOrDefault();
        var selectedItems = SelectedItems.ToArray();
        // The filter is registered under the proxy itself as key, so each call replaces the
        // previous filter rather than adding another.
        ItemsProxy.Filter.AddOrUpdate(ItemsProxy, GetFilter());

        var removedItems = selectedItems.Except(SelectedItems);
        // If items from the snapshot are no longer in the selection, the whole selection is
        // dropped and the view scrolls to the top.
        if(removedItems.Any())
        {
            SelectedItems.Clear();
            selectedItem = default;
        }

        // The view returns to the remembered selection if it survived, otherwise to the first
        // visible item.
        if(selectedItem is not null)
        {
            RaiseScrollIntoView(selectedItem);
        }
        else
        {
            ScrollToTop();
        }
    }

    #endregion

}
