/*
 * A view model for a timeline of rows that hold incidents, plus an interval line and a playhead.
 * Rows form a tree encoded only by their order and Level, so hiding, collapsing, parent lookup and
 * child lookup all scan the ordered Rows collection. The constructor wires the shared
 * subscriptions: scale propagation, a throttled selection stream marshalled to the UI, and
 * renumbering and visibility setup whenever Rows changes. Hide, unhide and flag operations can
 * push undo and redo pairs into the optional history. Playhead moves go through
 * SetPositionAndNotify, which records the request that SetPosition uses to drop conflicting
 * updates for 500 ms.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;

using Serilog;

using SkiaSharp;

using Pelberia.Client.History;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Layout;

using static Pelberia.FrameworkExtensions;
using static Pelberia.ReactiveExtensions;

namespace Pelberia.Client.Controls.Timeline;

public class BaseTimelineViewModel : ViewModelWithSubscriptions
{
    private readonly IMultiLevelHistory? _history;

    public ICommand FlagSelectedRowsCommand { get; }

    public int? PeriodsCount { get; set; }

    public BorderSides IncidentBorders { get; set; } = BorderSides.Top | BorderSides.Bottom;

    private double _headerHeight;
    public double HeaderHeight
    {
        get => _headerHeight;
        set => this.RaiseAndSetIfChanged(ref _headerHeight, value);
    }

    private readonly ISchedulerProvider _schedulerProvider;

    /// <summary>
    /// The last position requested through SetPositionAndNotify and when it was requested;
    /// SetPosition compares against both to drop conflicting position updates for 500 ms after a
    /// request.
    /// </summary>
    private double? _lastRequestedPosition;

    private DateTime _timestampOfLastRequestedPosition;

    private double _headerWidth;
    public double HeaderWidth
    {
        get => _headerWidth;
        set => this.RaiseAndSetIfChanged(ref _headerWidth, value);
    }

    private bool _isLoading;
    public bool IsLoading
    {
        get => _isLoading;
        set => this.RaiseAndSetIfChanged(ref _isLoading, value);
    }

    private bool _showHotkey = false;
    public bool ShowHotkey
    {
        get => _showHotkey;
        set => this.RaiseAndSetIfChanged(ref _showHotkey, value);
    }

    private ushort _headerExtraHorizontalSize;
    internal ushort HeaderExtraHorizontalSpace
    {
        get => _headerExtraHorizontalSize;
        set => this.RaiseAndSetIfChanged(ref _headerExtraHorizontalSize, value);
    }

    private bool _hasAltSelection;
    public bool HasAltSelection
    {
        get => _hasAltSelection;
        set => this.RaiseAndSetIfChanged(ref _hasAltSelection, value);
    }

    internal virtual bool ShowRowNumberColumn => true;

    internal virtual bool ShowClipsCountColumn => true;

    private bool _displayHeaderSelectionOnly;
    internal bool DisplayHeaderSelectionOnly
    {
        get => _displayHeaderSelectionOnly;
        set => this.RaiseAndSetIfChanged(ref _displayHeaderSelectionOnly, value);
    }

    private bool _isTicklineFullScope = true;
    public bool IsTicklineFullScope
    {
        get => _isTicklineFullScope;
        set => this.RaiseAndSetIfChanged(ref _isTicklineFullScope, value);
    }

    private bool _isScrubbingInContentAllowed;
    public bool IsScrubbingInContentAllowed
    {
        get => _isScrubbingInContentAllowed;
        set => this.RaiseAndSetIfChanged(ref _isScrubbingInContentAllowed, value);
    }

    private ushort _ticklineScopeToRow;
    internal ushort TicklineScopeToRow
    {
        get => _ticklineScopeToRow;
        set => this.RaiseAndSetIfChanged(ref _ticklineScopeToRow, value);
    }
    private ushort _vSrollStartingRow;
    internal ushort VSrollStartingRow
    {
        get => _vSrollStartingRow;
        set => this.RaiseAndSetIfChanged(ref _vSrollStartingRow, value);
    }

    /// <summary>
    /// Counts the rows on each read; nothing raises a change notification for this value.
    /// </summary>
    public int VisibleRowsCount => Rows.Count(r => r.IsVisible);

    public virtual bool ShowPlaybackIndicator => true;


    public TimelineScrollViewModel Scroll { get; }

    public TimingViewModel Timing { get; }

    /// <summary>
    /// Taken by the timing's Duration and Scale setters and by the scroll's scale limits update
    /// before any of them notifies. Each notifies under its own lock, and the two notify into each
    /// other (the scroll's limits follow the timing; the zoom slider writes the scale back inside
    /// the limits' notification), so without one lock first a duration set off the UI thread could
    /// wait for the scroll while the UI waits for the timing.
    /// </summary>
    internal System.Threading.Lock TimingLock { get; } = new();

    public RectangularSelectionViewModel RectangularSelection { get; }

    private bool _isActivePanel;
    public bool IsActivePanel
    {
        get => _isActivePanel;
        set => this.TrySetAndRaiseIfChanged(ref _isActivePanel, value);
    }


    /// <summary>
    /// Each row's SelectionChanged feeds this subject, and a null is pushed when rows are removed,
    /// replaced or reset; the constructor throttles it into a single RaiseSelectionChanged on the
    /// UI thread.
    /// </summary>
    private readonly Subject<RowViewModel> _selectionChanged = new();

    public event Action SelectionChanged;
    public event Action IncidentSelectionChanged;
    public event EventHandler<IncidentActivatedEventArgs> IncidentActivated;
    public event Action IncidentOrderChanged;

    public event Action RowSelectionChanged;
    public event Action RowActivated;
    public event Action<PositionInfo> PositionedChanged;
    public event Action PlayheadDragStarted;
    public event Action PlayheadDragCompleted;
    public event Action<RowCollapsedOrHiddenChangedEventArgs> RowCollapsedOrHiddenChanged;
    public event Action FlaggedRowColorsChanged;
    public event EventHandler<EventArgs> RowsMoved;

    /// <summary>
    /// Builds a fresh list on every read from synced snapshots of Rows and of each row's Incidents,
    /// so callers can enumerate it while the collections change; SelectedIncidents and the focus
    /// methods pay that cost on every use.
    /// </summary>
    public IEnumerable<IncidentViewModel> Incidents =>
        Rows.ToArraySynced().SelectMany(r => r.Incidents.ToArraySynced()).ToList();

    public IEnumerable<RowViewModel> SelectedRows => Rows.Where(r => r.IsSelected);

    public IEnumerable<IncidentViewModel> SelectedIncidents => Incidents.Where(i => i.IsSelected);

    protected IncidentViewModel _activatedIncident;
    public IncidentViewModel ActivatedIncident
    {
        get => _activatedIncident;
        set
        {
            // Activating an incident outside the activated row deactivates that row. Setting null
            // leaves the row activated.
            if (_activatedRow != null && value != null && !_activatedRow.Incidents.Contains(value))
            {
                _activatedRow.IsActivated = false;
                _activatedRow = null;
            }
            
            // Reselect is true only when the same non-null incident is set again; the event fires
            // even then, so listeners can treat a repeat activation differently.
            bool reselect = _activatedIncident != null && _activatedIncident == value;

            if (_activatedIncident != null)
            {
                _activatedIncident.IsActivated = false;
            }

            _activatedIncident = value;

            if (_activatedIncident != null)
            {
                _activatedIncident.IsActivated = true;
            }

            IncidentActivated?.Invoke(this, new IncidentActivatedEventArgs { Reselect = reselect });
        }
    }

    /// <summary>
    /// Swaps the activated incident without raising IncidentActivated and without touching the
    /// activated row; setting the current value does nothing.
    /// </summary>
    public void SetIncidentActivatedWithoutNotification(IncidentViewModel value)
    {
        if (_activatedIncident != value)
        {
            if (_activatedIncident != null)
            {
                _activatedIncident.IsActivated = false;
            }

            _activatedIncident = value;

            if (_activatedIncident != null)
            {
                _activatedIncident.IsActivated = true;
            }
        }
    }

    /// <summary>
    /// A null or empty clipId clears the playing flag on every incident. Otherwise only incidents
    /// whose Id equals clipId are marked. Only incidents whose flag differs are written.
    /// </summary>
    public void SetPlayingClip(string clipId)
    {
        foreach (IncidentViewModel incidentViewModel in Incidents)
        {
            bool isInPlayingClip = !string.IsNullOrEmpty(clipId) && incidentViewModel.Id == clipId;

            if (incidentViewModel.IsInPlayingClip != isInPlayingClip)
            {
                incidentViewModel.IsInPlayingClip = isInPlayingClip;
            }
        }
    }

    private RowViewModel? _activatedRow;
    public RowViewModel? ActivatedRow
    {
        get => _activatedRow;
        set
        {
            if (_activatedRow != value)
            {
                if (_activatedRow != null)
                {
                    _activatedRow.IsActivated = false;
                }

                _activatedRow = value;

                if (_activatedRow != null)
                {
                    _activatedRow.IsActivated = true;
                }
            }

            // Clearing the row ends here. Any non-null value, even the already activated row,
            // seeks the playhead and raises RowActivated.
            if (_activatedRow == null)
            {
                return;
            }

            // The playhead goes to the row's earliest incident position, or to 0 for an empty row;
            // SetPosition may ignore it within 500 ms of a conflicting drag request.
            if (value.Incidents.Any())
            {
                SetPosition(value.Incidents.Min(i => i.Position));
            }
            else
            {
                SetPosition(0);
            }

            RowActivated?.Invoke();
        }
    }

    /// <summary>
    /// Computed on read; OnSelectionChanged raises its change notification, which is what lets the
    /// command's can-execute observable update.
    /// </summary>
    public bool CanFlagRows => SelectedRows.Any();
    
    public SKColor? SelectedRowsFlaggedColor => GetSelectedRowsFlaggedColor();

    public IContentCollection<IntervallineViewModel> IntervalsLine { get; set; } =
        new ObservableCollectionExtendedEx<IntervallineViewModel>();
    public IContentCollection<RowViewModel> Rows { get; } = new ObservableCollectionExtendedEx<RowViewModel>();

    public BaseTimelineViewModel(ISchedulerProvider schedulerProvider, IMultiLevelHistory? history = null)
    {
        // Timing and Scroll take this instance, and RectangularSelection depends on Scroll, so
        // these three must be built in this order.
        Timing = new TimingViewModel(this);

        Scroll = new TimelineScrollViewModel(this, schedulerProvider);
        RectangularSelection = new RectangularSelectionViewModel(Scroll);
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));


        _history = history;

        // ReSharper disable once ConvertClosureToMethodGroup
        Timing.WhenAnyValue(@_ => @_.Scale).Subscribe(UpdateScale).DisposeWith(Disposables);

        Rows.CollectionChanged += OnRowsCollectionChanged;
        // WhenCollectionRowsUpdated
        Disposables.Add(Rows.AggregateBuffer().Throttle(TimeSpan.FromMilliseconds(50))
            .ObserveOn(schedulerProvider.TaskPool.DisableLongRunningTasks())
            .Subscribe(a =>
            {
                Rows.ForEach(r =>
                {
                    r.HasChildRows = GetDirectChildRows(r).Any();
                });
            }));

        // Transparent passed as the parameter clears the flag; see DoFlagSelectedRows.
        FlagSelectedRowsCommand = ReactiveCommand.Create<SKColor>(DoFlagSelectedRows, this.WhenAnyValue(x => x.CanFlagRows));

        RowCollapsedOrHiddenChanged += OnRowCollapsedOrHiddenChanged;
        RowsMoved += BaseTimelineViewModel_RowsMoved;

        // Bursts of row selection changes collapse into one notification after the throttle
        // timeout; the handlers run on the UI thread.
        _selectionChanged.Throttle(RowViewModel.SelectionChangeThrottleTimeout, schedulerProvider.TaskPool)
                    .ObserveOnUI()
                    .Subscribe(a => RaiseSelectionChanged())
                    .DisposeWith(Disposables);
    }

    /// <summary>
    /// Runs on every collection change: rows are renumbered from 1, newly added rows inherit
    /// visibility from their parent and get their selection stream wired, and the adjacent-hidden
    /// indicators are recomputed.
    /// </summary>
    private void OnRowsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        uint index = 1;

        foreach (var row in Rows)
        {
            row.Index = index++;
        }

        IEnumerable<RowViewModel> newRows = Enumerable.Empty<RowViewModel>();

        // A Reset carries no NewItems, so every row is treated as new; when NewItems is present it
        // wins.
        if (args.Action is System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
        {
            newRows = Rows;
        }

        if (args.NewItems != null)
        {
            newRows = args.NewItems.OfType<RowViewModel>();
        }

        foreach (RowViewModel row in newRows)
        {
            RowViewModel parentRow = GetParentRow(row);

            // Root rows keep their own IsVisible. A child is visible only if its parent is visible
            // and expanded and the child is not hidden by the user.
            if (parentRow != null)
            {
                row.IsVisible = parentRow.IsVisible && !parentRow.IsCollapsed &&
                                !row.IsHiddenByUser;
            }

            row.SetupSelectionChangedNotification(_schedulerProvider);
            // The subscription is disposed with the row's Disposables, so it lives exactly as long
            // as the row.
            Observable.FromEventPattern(h => row.SelectionChanged += h, h => row.SelectionChanged -= h)
                .Subscribe(_ =>
                {
                    _selectionChanged.OnNext(row);
                })
                .DisposeWith(row.Disposables);
        }

        // Removed rows may have been selected, so a selection refresh is forced even though no
        // remaining row reported a change.
        if (args.Action is System.Collections.Specialized.NotifyCollectionChangedAction.Remove or System.Collections.Specialized.NotifyCollectionChangedAction.Replace or System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
        {
            _selectionChanged.OnNext(null);
        }

        UpdateIsAdjacentRowHiddenIndicators();
    }

    private void BaseTimelineViewModel_RowsMoved(object sender, EventArgs e)
    {
        UpdateIsAdjacentRowHiddenIndicators();
    }

    private void OnRowCollapsedOrHiddenChanged(RowCollapsedOrHiddenChangedEventArgs obj)
    {
        UpdateIsAdjacentRowHiddenIndicators();
    }

    /// <summary>
    /// Marks each row whose nearest neighbour, among rows that have no collapsed ancestor, is
    /// invisible. Rows under a collapsed ancestor are skipped as neighbours, so collapsing does not
    /// read as hidden. Example: A visible, B hidden by the user, C visible gives
    /// C.IsPreviousRowHidden true, A.IsNextRowHidden true and B false on both.
    /// </summary>
    private void UpdateIsAdjacentRowHiddenIndicators()
    {
        var rows = this.Rows.ToArraySynced();
        if (rows.Length == 0) return;

        // Computes ancestor collapse once per row, because each check walks up the parent chain
        // and the two passes both need it.
        var isParentCollapsed = rows.Select(IsAnyParentCollapsed).ToArray();
        var rowsWithContext = rows.Select((row, index) => (Row: row, ParentCollapsed: isParentCollapsed[index])).ToArray();

        // Forward pass: set IsPreviousRowHidden based on last non-child-collapsed sibling.
        RowViewModel? previousVisibleRow = null;
        foreach (var (row, parentCollapsed) in rowsWithContext)
        {
            row.IsPreviousRowHidden = previousVisibleRow?.IsVisible == false;
            if (!parentCollapsed) previousVisibleRow = row;
        }

        // Reverse pass: set IsNextRowHidden based on closest non-child-collapsed sibling.
        RowViewModel? nextVisibleRow = null;
        foreach (var (row, parentCollapsed) in rowsWithContext.Reverse())
        {
            row.IsNextRowHidden = nextVisibleRow?.IsVisible == false;
            if (!parentCollapsed) nextVisibleRow = row;
        }
    }

    /// <summary>
    /// Detaches the handlers attached in the constructor and the flag-watching subscriptions that
    /// OnSelectionChanged creates, then disposes Scroll. Other subscriptions are held in
    /// Disposables, which the base Dispose handles.
    /// </summary>
    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);

        if (isDisposing)
        {
            Rows.CollectionChanged -= OnRowsCollectionChanged;
            RowCollapsedOrHiddenChanged -= OnRowCollapsedOrHiddenChanged;
            RowsMoved -= BaseTimelineViewModel_RowsMoved;

            _selectedIncidentsSubscription?.Dispose();
            _selectedRowsSubscription?.Dispose();
            Scroll.Dispose();
        }
    }

    public void ClearRows() => Rows.Clear();

    public void ScrollToRow(int rowIndex)
    {
        Scroll.ScrollToRow(rowIndex);
    }

    public void ScrollToExpandedSubRow(int expandedRowIndex, int rowsCount)
    {
        Scroll.ScrollToExpandedSubRow(expandedRowIndex, rowsCount);
    }

    public void ScrollToRows(IEnumerable<RowViewModel> rows)
    {
        Scroll.ScrollToRows(rows);
    }

    public void ScrollToIncidentHorizontally(IncidentViewModel incident)
    {
        // Centers the incident: afterwards ScaledPosition + HorizontalOffset equals half the view
        // width. Example: ScaledPosition 800 and width 600 give offset -500, which puts the
        // incident at x 300.
        Scroll.HorizontalOffset = -incident.ScaledPosition + Scroll.Size.Width / 2;
    }

    /// <summary>
    /// IsLoading stays on for a further 100 ms after the action finishes. The finally clears it
    /// even when the action throws, and the exception still reaches the caller.
    /// </summary>
    public async Task LoadingWhileAsync(Func<Task> action)
    {
        IsLoading = true;
        try
        {
            await action.Invoke();
            await Task.Delay(100);
        }
        finally
        {
            IsLoading = false;
        }
    }

    public void RaiseRowsMoved() => RowsMoved?.Invoke(this, EventArgs.Empty);

    internal void RaiseIncidentOrderChanged() => IncidentOrderChanged?.Invoke();

    private void RaiseSelectionChanged()
    {
        SelectionChanged?.Invoke();

        RowSelectionChanged?.Invoke();
        IncidentSelectionChanged?.Invoke();

        OnSelectionChanged();
    }

    /// <summary>
    /// Called after the throttled selection change. It raises the computed flag properties, then
    /// re-subscribes to the IsFlagged values of the newly selected incidents and the
    /// FlaggedOrSuggestedColor values of the newly selected rows. That keeps
    /// AreSelectedIncidentsFlagged and AreSelectedRowsFlagged current while the selection stays the
    /// same. Overrides should call the base.
    /// </summary>
    protected virtual void OnSelectionChanged()
    {
        this.RaisePropertyChanged("AreSelectedIncidentsFlagged");
        this.RaisePropertyChanged("AreSelectedRowsFlagged");
        this.RaisePropertyChanged("CanFlagRows");
        this.RaisePropertyChanged("SelectedRowsFlaggedColor");

        _selectedIncidentsSubscription?.Dispose();
        // The previous subscription is disposed first, so only the current selection is watched.
        _selectedIncidentsSubscription = Observable.Merge(SelectedIncidents.Select(i => i.WhenAnyValue(@_ => @_.IsFlagged)))
            .Subscribe(a => this.RaisePropertyChanged("AreSelectedIncidentsFlagged"));

        _selectedRowsSubscription?.Dispose();
        _selectedRowsSubscription = Observable.Merge(SelectedRows.ToList()
            .Select(r => r.WhenAnyValue(x => x.FlaggedOrSuggestedColor))).Subscribe(a => this.RaisePropertyChanged("AreSelectedRowsFlagged"));
    }

    private IDisposable? _selectedIncidentsSubscription;
    private IDisposable? _selectedRowsSubscription;

    /// <summary>
    /// Zero or negative duration is skipped to avoid dividing by it. Example: a content width of
    /// 1200 and a duration of 60 give a scale of 20, and resetting the offset shows the whole span
    /// from the start.
    /// </summary>
    public void ScaleToFit()
    {
        if (this.Timing.Duration <= 0)
        {
            return;
        }

        this.Scroll.HorizontalOffset = 0;
        this.Timing.Scale = this.Scroll.HorizontalContentWidth / this.Timing.Duration;
    }

    /// <summary>
    /// Interval lines are rescaled before the OnUpdateScale hook and incidents after it.
    /// </summary>
    private void UpdateScale(double scale)
    {
        IntervalsLine.ForEach(il => il.Scale = scale);

        OnUpdateScale(scale);

        Incidents.ForEach(i => i.Scale = scale);
    }

    protected virtual void OnUpdateScale(double scale)
    {

    }

    /// <summary>
    /// For 500 ms after a SetPositionAndNotify request, any position that NearEqualTo with 500 does
    /// not treat as near the requested one is ignored. Example: a drag to 10000 followed 200 ms
    /// later by a playback update of 3000 keeps the playhead at 10000.
    /// </summary>
    public void SetPosition(double position)
    {
        if (_lastRequestedPosition.HasValue)
        {
            if (DateTime.UtcNow - _timestampOfLastRequestedPosition < TimeSpan.FromMilliseconds(500) &&
                !position.NearEqualTo(_lastRequestedPosition.Value, 500))
            {
                return;
            }
        }

        this.Timing.Position = position;
    }

    /// <summary>
    /// The last position actually sent through PositionedChanged and when it was sent; used to drop
    /// repeat reports within 50 ms.
    /// </summary>
    private double _lastReportedPosition;
    private DateTime _lastReportedPositionTime;

    internal void SetPositionAndNotify(double newPosition, bool wasDragging, bool isScrubbing = false)
    {
        // SetPosition runs before the new request is recorded, so this move is checked against the
        // previous request, not against itself.
        SetPosition(newPosition);

        _lastRequestedPosition = newPosition;
        _timestampOfLastRequestedPosition = DateTime.UtcNow;

        // A nonzero position equal to the last report is dropped if reported within 50 ms.
        // Position 0 is always reported.
        if (Timing.Position != 0 && Math.Abs(_lastReportedPosition - Timing.Position) < double.Epsilon)
        {
            if ((DateTime.UtcNow - _lastReportedPositionTime).TotalMilliseconds < 50)
            {
                return;
            }
        }

        // The delegate is copied once, so the null check and the invoke use the same handler list.
        var positionChanged = PositionedChanged;
        if (positionChanged == null)
        {
            return;
        }

        _lastReportedPosition = Timing.Position;
        _lastReportedPositionTime = DateTime.UtcNow;

        // With an activated incident, only incidents on its row are candidates; otherwise all
        // incidents are searched.
        IEnumerable<IncidentViewModel>? candidateIncidents = _activatedIncident != null
            ? Rows.FirstOrDefault(x => x.Incidents.Contains(_activatedIncident))?.Incidents
            : Incidents;

        // The lookups use the requested newPosition, while the reported position is
        // Timing.Position, and the two can differ when SetPosition ignored the request.
        IncidentViewModel? incident = candidateIncidents?.FirstOrDefault(i => i.Position <= newPosition && i.RawLength >= newPosition);
        IntervallineViewModel? interval = IntervalsLine.FirstOrDefault(i => i.Position <= newPosition && i.RawLength >= newPosition);

        positionChanged.Invoke(new PositionInfo(Timing.Position, wasDragging, incident, interval, isScrubbing));
    }

    internal void NotifyPlayheadDragStarted() => PlayheadDragStarted?.Invoke();

    internal void NotifyPlayheadDragCompleted() => PlayheadDragCompleted?.Invoke();

    public bool AreSelectedIncidentsFlagged => SelectedIncidents.AllAndNotEmpty(i => i.IsFlagged);

    public bool AreSelectedRowsFlagged => SelectedRows.AllAndNotEmpty(r => r.FlaggedOrSuggestedColor.HasValue);

    /// <summary>
    /// Lays intervals end to end in collection order, each starting after the previous duration
    /// plus buffer. Example: durations 10 and 5 with buffers 2 and 0 give positions 0 and 12.
    /// </summary>
    public void ArrangeIntervals()
    {
        double intervalPosition = 0;

        foreach (var i in IntervalsLine)
        {
            i.Position = intervalPosition;
            intervalPosition += i.Duration + i.BufferDuration;
        }
    }

    protected void RaiseFlaggedRowColorsChanged() => FlaggedRowColorsChanged?.Invoke();

    /// <summary>
    /// The rows are copied to a list, so the undo and redo closures replay the same rows. The
    /// replayed calls pass false to saveToHistory, so replaying records no new snapshot.
    /// </summary>
    public void UnhideRows(IEnumerable<RowViewModel> rows, bool saveToHistory)
    {
        var rowsList = rows.ToList();

        foreach (var row in rowsList)
        {
            ToggleHideRow(row, false);
        }

        if (saveToHistory)
        {
            // The first action hides the rows again as the undo and the second repeats the unhide.
            _history?.Snapshot(() => HideRows(rowsList, false, false), () => UnhideRows(rowsList, false));
        }
    }

    public void UnhideAdjacentRows(RowViewModel sourceRow, bool unhidePreviousRow, bool saveToHistory)
    {
        var rows = Rows.ToArraySynced();
        // Only the rows before sourceRow are kept, nearest first. For the next rows the whole list
        // is reversed before taking, so the second Reverse again yields the rows after sourceRow,
        // nearest first. Example: A, B hidden, C hidden, S with unhidePreviousRow gives C then B.
        var orderedRows = unhidePreviousRow ? rows : rows.Reverse();

        // Collection stops at the first visible row, and rows invisible only because of a collapse
        // or a hidden parent are dropped.
        var rowsList = orderedRows.TakeWhile(r => r != sourceRow).Reverse().TakeWhile(r => !r.IsVisible)
            .Where(r => r.IsHiddenByUser)
            .ToList();

        UnhideRows(rowsList, saveToHistory);
    }

    public IEnumerable<string> GetHiddenRowIds() => Rows.Where(r => r.IsHiddenByUser).Select(row => row.Identity);

    public void HideRows(IEnumerable<string> rowIds, bool optimize, bool saveToHistory)
    {
        // Identities that match no row are dropped.
        HideRows(rowIds.Select(id => Rows.FirstOrDefault(r => r.Identity == id))
            .Where(r => r != null), optimize, saveToHistory);
    }

    public void HideRows(IEnumerable<RowViewModel> rows, bool optimize, bool saveToHistory)
    {
        var rowsList = rows.ToList();

        // With optimize, descendants of rows in the list are removed when hiding the parent
        // already covers them; see OptimizeRowsToHide.
        if (optimize)
        {
            OptimizeRowsToHide(rowsList);
        }

        foreach (var row in rowsList)
        {
            ToggleHideRow(row, true);
        }

        if (saveToHistory)
        {
            // The undo unhides the rows. The redo hides them again with optimize on, although the
            // list was already optimized if optimize was true here.
            _history?.Snapshot(() => UnhideRows(rowsList, false), () => HideRows(rowsList, true, false));
        }
    }

    /// <summary>
    /// Sets both the user-hidden flag and visibility, cascades to the children, then raises
    /// RowCollapsedOrHiddenChanged with a null collapse value and the hide flag.
    /// </summary>
    private void ToggleHideRow(RowViewModel rowViewModel, bool hide)
    {
        rowViewModel.IsHiddenByUser = hide;
        rowViewModel.IsVisible = !hide;
        ToggleHideChildRows(rowViewModel, hide);

        RowCollapsedOrHiddenChanged?.Invoke(new RowCollapsedOrHiddenChangedEventArgs(rowViewModel, rowViewModel.Index, rowViewModel.Level, null, hide));
    }

    /// <summary>
    /// Under a collapsed row the children are already hidden by the collapse, so they are left as
    /// they are. A child hidden by the user stays hidden when its parent is unhidden, because
    /// childHide stays true and the visibility check skips it. Recursion passes childHide, so that
    /// child's descendants also stay hidden.
    /// </summary>
    private void ToggleHideChildRows(RowViewModel rowViewModel, bool hide)
    {
        if (rowViewModel.IsCollapsed)
        {
            return;
        }

        foreach (var childRow in GetDirectChildRows(rowViewModel))
        {
            bool childHide = hide || childRow.IsHiddenByUser;

            // Children already in the target state are skipped together with their whole subtree.
            if (childRow.IsVisible != !childHide)
            {
                childRow.IsVisible = !hide;

                if (!childRow.IsCollapsed)
                {
                    ToggleHideChildRows(childRow, childHide);
                }
            }
        }
    }

    /// <summary>
    /// Removes from the list every visible descendant of a row when all of them are already in the
    /// list, since hiding the parent cascades to them. Example: P, C1, C2 with C1 and C2 as P's
    /// visible children becomes P. A row with no visible descendants changes nothing.
    /// </summary>
    private void OptimizeRowsToHide(IList<RowViewModel> rows)
    {
        for (int i = 0; i < rows.Count; i++)
        {
            var row = rows[i];

            List<RowViewModel>? childRows = GetAllChildRows(row).Where(ch => ch.IsVisible).ToList();

            if (childRows.All(rows.Contains))
            {
                childRows.ForEach(d => rows.Remove(d));
            }
        }
    }

    /// <summary>
    /// Applies a complete colour state. Any row missing from the tuples gets the default tuple's
    /// null colour and is unflagged, which lets undo restore the old state exactly.
    /// FlaggedRowColorsChanged is raised once, only if some row changed.
    /// </summary>
    public void FlagRows(IEnumerable<(string RowIdentity, SKColor? FlaggedColor)> rowColorsTuples)
    {
        bool changed = false;

        var rowColors = rowColorsTuples.ToList();

        var rows = Rows.ToArraySynced();
        foreach (var row in rows)
        {
            var newColor = rowColors.FirstOrDefault(t => row.Identity == t.RowIdentity).FlaggedColor;

            if (row.FlaggedColor != newColor)
            {
                row.FlaggedColor = newColor;
                changed = true;
            }
        }

        if (changed)
        {
            RaiseFlaggedRowColorsChanged();
        }
    }

    /// <summary>
    /// Old colours are captured before any change so the undo can restore them. Transparent means
    /// clearing the flag. The redo re-flags the same row list, not the selection at redo time.
    /// </summary>
    private void DoFlagSelectedRows(SKColor color)
    {
        var oldRowColors = GetFlaggedRowColors().ToList();

        var newFlaggedColor = color == SKColors.Transparent ? (SKColor?)null : color;

        List<RowViewModel>? rows = SelectedRows.Distinct().ToList();
        FlagRows(rows, newFlaggedColor);

        _history?.Snapshot(() =>
        {
            FlagRows(oldRowColors);
        },
        () =>
        {
            FlagRows(rows, newFlaggedColor);
        });
    }

    private void FlagRows(IEnumerable<RowViewModel> rows, SKColor? color)
    {
        bool changed = false;
        foreach (RowViewModel row in rows)
        {

            if (row.FlaggedColor != color)
            {
                row.FlaggedColor = color;
                changed = true;
            }
        }

        if (changed)
        {
            RaiseFlaggedRowColorsChanged();
        }
    }

    /// <summary>
    /// Children are hidden before IsCollapsed is set, because ToggleHideChildRows returns early for
    /// a collapsed row. ExpandChildRows clears the flag first for the same reason.
    /// </summary>
    public void CollapseChildRows(RowViewModel rowViewModel)
    {
        ToggleHideChildRows(rowViewModel, true);
        rowViewModel.IsCollapsed = true;

        RowCollapsedOrHiddenChanged?.Invoke(new RowCollapsedOrHiddenChangedEventArgs(rowViewModel, rowViewModel.Index, rowViewModel.Level, true, null));
    }

    public void ExpandChildRows(RowViewModel rowViewModel)
    {
        rowViewModel.IsCollapsed = false;
        ToggleHideChildRows(rowViewModel, false);

        RowCollapsedOrHiddenChanged?.Invoke(new RowCollapsedOrHiddenChangedEventArgs(rowViewModel, rowViewModel.Index, rowViewModel.Level, false, null));
    }

    public IEnumerable<(string RowIdentity, SKColor? FlaggedColor)> GetFlaggedRowColors() => this.Rows.Where(r => r.FlaggedColor != null)
        .Select(r => (r.Identity, r.FlaggedColor)).ToList();

    /// <summary>
    /// Returns the one colour shared by all selected rows. Transparent stands for shared unflagged,
    /// matching the command's clear value. Mixed colours or an empty selection give null. Example:
    /// red and red give red, red and none give null.
    /// </summary>
    protected SKColor? GetSelectedRowsFlaggedColor()
    {
        var rowsFlaggedColors = SelectedRows.Select(r => r.FlaggedColor).Distinct().ToList();

        if (rowsFlaggedColors.Count != 1)
        {
            return null;
        }

        return rowsFlaggedColors.First() ?? SKColors.Transparent;
    }

    /// <summary>
    /// Depth-first: each child is followed by its own descendants, which reproduces the contiguous
    /// block of deeper rows below the row in Rows order.
    /// </summary>
    public List<RowViewModel> GetAllHierarchyChildRows(RowViewModel rowViewModel)
    {
        List<RowViewModel>? result = new List<RowViewModel>();
        foreach (var child in GetDirectChildRows(rowViewModel))
        {
            result.Add(child);

            foreach (var childOfChild in GetAllHierarchyChildRows(child))
            {
                result.Add(childOfChild);
            }
        }

        return result;
    }

    /// <summary>
    /// A null row gives 0. Example: levels 0, 1, 2, 1, 0 give 3 for the first row, which is the
    /// index of its last descendant. A row missing from Rows gives -1.
    /// </summary>
    public int GetIndexOfLastChildRow(RowViewModel existingRow)
    {
        if (existingRow == null)
        {
            return 0;
        }

        return Rows.IndexOf(existingRow) + GetAllHierarchyChildRows(existingRow).Count;
    }

    public List<RowViewModel> GetRootRows() => Rows.Where(r => r.Level == 0).ToList();

    /// <summary>
    /// Example: for levels 0, 1, 2, 1, 0 the direct children of the first row are the rows at
    /// indexes 1 and 3.
    /// </summary>
    public IEnumerable<RowViewModel> GetDirectChildRows(RowViewModel rowViewModel) =>
        GetAllChildRows(rowViewModel).Where(r => r.Level == rowViewModel.Level + 1);

    /// <summary>
    /// Lazily yields the rows after the given row until the first row at the same or a shallower
    /// Level. The scan runs over a synced snapshot taken when enumeration starts. A row that is not
    /// in Rows yields nothing.
    /// </summary>
    public IEnumerable<RowViewModel> GetAllChildRows(RowViewModel rowViewModel)
    {
        var rows = Rows.ToArraySynced();

        int rowIndex = Array.IndexOf(rows, rowViewModel);
        while (0 <= rowIndex && rowIndex < rows.Length - 1)
        {
            var row = rows.ElementAt(++rowIndex);
            if (rowViewModel.Level >= row.Level)
            {
                break;
            }

            yield return row;
        }
    }

    /// <summary>
    /// Walks upward from rowIndex to the nearest row exactly one level shallower. Example: for
    /// levels 0, 1, 2 and rowIndex 2, level 2 returns the row at index 1. Index 0, an index of -1
    /// and root rows all give null.
    /// </summary>
    public RowViewModel? GetParentRow(int rowIndex, int rowLevel)
    {
        var rows = Rows.ToArraySynced();

        while (0 < rowIndex && rowIndex < rows.Length + 1)
        {
            RowViewModel? aboveRow = rows.ElementAt(--rowIndex);
            if (aboveRow.Level < rowLevel &&
                rowLevel - 1 == aboveRow.Level)
            {
                return aboveRow;
            }
        }

        return null;
    }

    public RowViewModel? GetParentRow(RowViewModel rowViewModel)
    {
        if (rowViewModel == null)
        {
            return null;
        }

        // Rows that carry an explicit parent skip the positional scan.
        if (rowViewModel is ITimelineRowWithParent component)
        {
            return component.Parent;
        }

        return GetParentRow(Rows.IndexOf(rowViewModel), rowViewModel.Level);
    }

    public IEnumerable<RowViewModel> GetAllParentRows(RowViewModel rowViewModel)
    {
        var parent = GetParentRow(rowViewModel);
        while (parent != null)
        {
            yield return parent;
            parent = GetParentRow(parent);
        }
    }

    /// <summary>
    /// Walks the whole ancestor chain, so any collapsed ancestor counts, not just the direct
    /// parent.
    /// </summary>
    private bool IsAnyParentCollapsed(RowViewModel rowViewModel) => GetAllParentRows(rowViewModel).Any(r => r.IsCollapsed);

    private IncidentViewModel _focusedIncident;
    public IncidentViewModel FocusedIncident => _focusedIncident;

    /// <summary>
    /// Focus follows selection: a selected incident becomes the sole focused one, and anything else
    /// clears focus on all incidents.
    /// </summary>
    public void HandleIncidentSelection(IncidentViewModel incident)
    {
        _focusedIncident = incident is { IsSelected: true } ? incident : null;
        SetSingleFocus(_focusedIncident);
    }

    /// <summary>
    /// Null or disabled incidents are ignored. Otherwise the incident is published on
    /// IncidentToFocus and centered horizontally. FocusedIncident itself is not changed here.
    /// </summary>
    public void FocusIncident(IncidentViewModel incidentToFocus)
    {
        if (incidentToFocus == null || !incidentToFocus.IsEnabled)
        {
            return;
        }

        _incidentToFocusSubject.OnNext(incidentToFocus);
        ScrollToIncidentHorizontally(incidentToFocus);
    }

    public void FocusNextIncident() => MoveFocusToNeighborVisibleIncidentBy(1);

    public void FocusPreviousIncident() => MoveFocusToNeighborVisibleIncidentBy(-1);

    /// <summary>
    /// Moves focus one step within the focused incident's own row, ordered by Index, and stops at
    /// the row ends without wrapping. With no focus, the first visible incident becomes the
    /// starting point. Example: row order a, b, c with focus on b and step 1 focuses c. A step of 1
    /// from c does nothing.
    /// </summary>
    private void MoveFocusToNeighborVisibleIncidentBy(int step)
    {
        if (Incidents.Count(x => x.IsVisible) <= 1)
        {
            return;
        }

        var visibleIncidents = Rows.Where(r => r.IsVisible)
            .SelectMany(r => r.Incidents.Where(i => i.IsVisible).OrderBy(i => i.Index)).ToArray();

        _focusedIncident ??= visibleIncidents.First();
        if (visibleIncidents.IndexOf(_focusedIncident) < 0)
        {
            return;
        }

        RowViewModel index = Rows.First(x => x.Incidents.Contains(_focusedIncident));

        // Unlike visibleIncidents, this list includes the row's hidden incidents, so a step can
        // land on one.
        var rowIncidents = index.Incidents.ToArraySynced().OrderBy(i => i.Index).ToArray();
        int focusedIndex = rowIncidents.IndexOf(_focusedIncident) + step;
        if (focusedIndex < 0 || focusedIndex >= index.Incidents.Count)
        {
            return;
        }

        IncidentViewModel? incidentViewModel = rowIncidents[focusedIndex];
        FocusIncident(incidentViewModel);
    }

    private void SetSingleFocus(IncidentViewModel incidentToFocus)
    {
        foreach (var toDefocus in Incidents.Where(x => x.IsFocused).ToList())
        {
            toDefocus.IsFocused = false;
        }

        if (incidentToFocus != null)
        {
            incidentToFocus.IsFocused = true;
        }
    }

    private readonly Subject<IncidentViewModel> _incidentToFocusSubject = new();
    public IObservable<IncidentViewModel> IncidentToFocus => _incidentToFocusSubject;

    /// <summary>
    /// Incremented atomically, then announced through property change, so observers see a new value
    /// on every call.
    /// </summary>
    private int _invalidateCounter;
    public int InvalidateCounter => _invalidateCounter;

    internal void IncrementInvalidateCounter()
    {
        Interlocked.Increment(ref _invalidateCounter);
        this.RaisePropertyChanged(nameof(InvalidateCounter));
    }

    /// <summary>
    /// Reselect tells listeners that the already activated incident was activated again.
    /// </summary>
    public class IncidentActivatedEventArgs : EventArgs
    {
        public bool Reselect { get; set; }
    }
}
