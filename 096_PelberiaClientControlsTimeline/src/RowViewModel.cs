/*
 * View model for one timeline row: its display properties, color precedence, collapse and hide
 * flags, and the incidents it owns. It watches its Incidents collection and subscribes to each
 * incident's IsSelected, so selection changes flow through a subject.
 * SetupSelectionChangedNotification must be called before those changes surface as
 * SelectionChanged and HasSelectedIncident notifications. On every collection change the row
 * renumbers its incidents by position and copies its own visibility to them. Selecting the row
 * itself pushes that selection down to every incident.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData.Binding;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Client.Skia;

namespace Pelberia.Client.Controls.Timeline;

public class RowViewModel : TimelineItemViewModel
{
    /// <summary>
    /// Carries the incident whose selection changed, or null when incidents were removed or
    /// replaced. A Subject does not replay, so anything pushed before
    /// SetupSelectionChangedNotification subscribes is lost.
    /// </summary>
    private readonly Subject<IncidentViewModel> _selectionChanged = new();
    /// <summary>
    /// Maps each tracked incident to its IsSelected subscription. This lets the subscription be
    /// taken out of Disposables when the incident leaves, and stops an incident from being
    /// subscribed twice.
    /// </summary>
    private readonly Dictionary<IncidentViewModel, IDisposable> _incidentSubscriptions = new();
    private uint _index;
    private string _incidentsTypeName;
    private string _title;
    private string _tooltip;
    private string _titleColor;
    private ushort _level;
    private bool _isMouseOver;
    private bool _isCollapsed;
    private bool _hasChildRows;
    private bool _isHiddenByUser;
    private SKColor? _flaggedColor;
    private SKColor? _suggestedColor;
    private readonly ObservableAsPropertyHelper<SKColor?> _flaggedOrSuggestedColor;
    private bool _isPreviousRowHidden;
    private bool _isNextRowHidden;
    public event EventHandler SelectionChanged;
    public uint Index
    {
        get { return _index; }
        set
        {
            // Hotkey is computed from Index, so its change must be raised whenever Index is set.
            this.RaiseAndSetIfChanged(ref _index, value);
            this.RaisePropertyChanged(nameof(Hotkey));
        }
    }

    public string Hotkey
    {
        get
        {
            // Only indices 1 to 10 get a hotkey, taken from the last digit: 3 gives "3" and 10
            // gives "0".
            if (Index is >= 1 and <= 10)
            {
                return $"{Index.ToString().Last()}";
            }

            return string.Empty;
        }
    }

    public string ItemsDisplayName
    {
        get { return _incidentsTypeName; }
        set { this.RaiseAndSetIfChanged(ref _incidentsTypeName, value); }
    }

    public virtual RowFillVariant FillVariant => RowFillVariant.Default;

    public string Title
    {
        get { return _title; }
        set { this.RaiseAndSetIfChanged(ref _title, value); }
    }

    public string Tooltip
    {
        get { return _tooltip; }
        set { this.RaiseAndSetIfChanged(ref _tooltip, value); }
    }

    public string TitleColor
    {
        get { return _titleColor; }
        set { this.RaiseAndSetIfChanged(ref _titleColor, value); }
    }

    public virtual bool IsTitleBold => false;

    public virtual bool IsTitleItalic => false;

    /// <summary>
    /// Gets a value indicating whether the Row should be collapsed by default when timeline is being created.
    /// </summary>
    public virtual bool IsCollapsedByDefault => this is ITimelineRowWithParent { Parent: not null };

    /// <summary>
    /// Identity puts this prefix in angle brackets before the title, so prefix "x" with title
    /// "Goals" gives "&lt;x&gt;Goals".
    /// </summary>
    protected virtual string IdentityUniquePrefix => "";

    /// <summary>
    /// Gets a value indicating an unique identity of this row within the given timeline.
    /// </summary>
    public virtual string Identity => $"<{IdentityUniquePrefix}>{Title}";

    /// <summary>
    /// Gets or sets a value representing level of depth which determines padding of the row.
    /// </summary>
    public ushort Level
    {
        get { return _level; }
        set { this.RaiseAndSetIfChanged(ref _level, value); }
    }

    public virtual bool IsMouseOver
    {
        get { return _isMouseOver; }
        set { this.RaiseAndSetIfChanged(ref _isMouseOver, value); }
    }

    /// <summary>
    /// Gets or sets a value whether the row is collapsed or expanded.
    /// </summary>
    public bool IsCollapsed
    {
        get { return _isCollapsed; }
        set { this.RaiseAndSetIfChanged(ref _isCollapsed, value); }
    }

    /// <summary>
    /// Gets or sets a value whether the row has child rows.
    /// </summary>
    public bool HasChildRows
    {
        get { return _hasChildRows; }
        set { this.RaiseAndSetIfChanged(ref _hasChildRows, value); }
    }

    /// <summary>
    /// Gets or sets a value whether the user manually hid this row.
    /// </summary>
    public bool IsHiddenByUser
    {
        get { return _isHiddenByUser; }
        set { this.RaiseAndSetIfChanged(ref _isHiddenByUser, value); }
    }

    /// <summary>Gets or sets a row color that forces a specific row color</summary>
    /// <remarks>Has greater precedence than <see cref="SuggestedColor"/></remarks>
    public SKColor? FlaggedColor
    {
        get { return _flaggedColor; }
        set { this.RaiseAndSetIfChanged(ref _flaggedColor, value); }
    }
    
    /// <summary>Gets or sets a row color that suggests a specific row color</summary>
    /// <remarks>Has lesser precedence than <see cref="FlaggedColor"/></remarks>
    public SKColor? SuggestedColor
    {
        get { return _suggestedColor; }
        set { this.RaiseAndSetIfChanged(ref _suggestedColor, value); }
    }

    /// <summary>Represents flagged color if not null, otherwise takes <see cref="SuggestedColor"/></summary>
    public SKColor? FlaggedOrSuggestedColor => _flaggedOrSuggestedColor?.Value;

    public bool IsPreviousRowHidden
    {
        get { return _isPreviousRowHidden; }
        set { this.RaiseAndSetIfChanged(ref _isPreviousRowHidden, value); }
    }

    public bool IsNextRowHidden
    {
        get { return _isNextRowHidden; }
        set { this.RaiseAndSetIfChanged(ref _isNextRowHidden, value); }
    }

    public CompositeDisposable Disposables { get; } = [];

    public IContentCollection<IncidentViewModel> Incidents { get; } = new ObservableCollectionExtendedEx<IncidentViewModel>();

    /// <summary>
    /// By default this is simply the number of incidents, and MultilineDescription shows it next to
    /// ItemsDisplayName.
    /// </summary>
    public virtual decimal? TotalCount => Incidents.Count;

    /// <summary>
    /// Gets a value indicating whether any of the row's incidents are selected.
    /// </summary>
    public bool HasSelectedIncident => Incidents.Any(i => i.IsSelected);

    public static TimeSpan SelectionChangeThrottleTimeout { get; set; } = TimeSpan.FromMilliseconds(100);

    public event Action IncidentsArranged;

    public RowViewModel()
    {
        // Default item type name used in MultilineDescription.
        _incidentsTypeName = "Clips";

        Incidents.CollectionChanged += Incidents_CollectionChanged;
        // The combined color is recomputed whenever either input changes, and FlaggedColor wins
        // whenever it is non-null.
        _flaggedOrSuggestedColor = this
            .WhenAnyValue(x => x.FlaggedColor, x => x.SuggestedColor, (first, second) => first ?? second)
            .ToProperty(this, v => v.FlaggedOrSuggestedColor)
            .DisposeWith(Disposables);

        // WhenAnyValue emits the current IsVisible at once, so existing incidents are synced
        // immediately and again on every later change.
        this.WhenAnyValue(x => x.IsVisible).Subscribe(SetIncidentsVisibility).DisposeWith(Disposables);
    }

    public void SetupSelectionChangedNotification(ISchedulerProvider schedulerProvider)
    {
        // Each call adds one more subscription, and each subscription raises SelectionChanged and
        // refreshes HasSelectedIncident for every pushed change.
        _selectionChanged
            .Subscribe(_ =>
            {
                SelectionChanged?.Invoke(this, EventArgs.Empty);
                this.RaisePropertyChanged(nameof(HasSelectedIncident));
            })
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// Keeps the per-incident subscriptions in step with the collection, then renumbers the
    /// incidents and reapplies visibility for every action, including Move.
    /// </summary>
    private void Incidents_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
            case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                foreach (IncidentViewModel incident in e.NewItems)
                {
                    // An incident that is already tracked keeps its single existing subscription.
                    if (_incidentSubscriptions.ContainsKey(incident))
                    {
                        continue;
                    }

                    // WhenAnyValue fires immediately, so every added incident also reports once on
                    // insertion. The subscription lives in the row's Disposables until the incident
                    // leaves the row or the row is disposed.
                    _incidentSubscriptions[incident] = incident.WhenAnyValue(x => x.IsSelected).Subscribe(_ =>
                    {
                        _selectionChanged.OnNext(incident);
                    })
                    .DisposeWith(Disposables);
                }
                // For Replace, the outgoing items are found by comparing the tracked keys with the
                // current contents, and listeners then get a null notification.
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
                {
                    ReleaseRemovedIncidentSubscriptions();
                    _selectionChanged.OnNext(null);
                }
                break;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
            case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                // Reset carries no OldItems, so removed incidents are found the same way, by
                // comparing tracked keys with the current contents.
                ReleaseRemovedIncidentSubscriptions();
                _selectionChanged.OnNext(null);
                break;
        }
        
        RebuildIncidentsIndex();

        SetIncidentsVisibility(IsVisible);
    }

    internal void RebuildIncidentsIndex()
    {
        int i = 1;
        // Numbers incidents from 1 in ascending Position order on a synced snapshot, whatever
        // their order in the collection: positions 5, 0 and 2 get indices 3, 1 and 2.
        foreach (var incident in Incidents.ToArraySynced().OrderBy(x => x.Position))
        {
            incident.Index = (uint)i++;
        }
    }

    private void ReleaseRemovedIncidentSubscriptions()
    {
        var current = Incidents.ToArraySynced();
        // ToList copies the keys first, because the dictionary is changed inside the loop.
        foreach (var incident in _incidentSubscriptions.Keys.Where(k => !current.Contains(k)).ToList())
        {
            // Removing the subscription from the CompositeDisposable also disposes it, which ends
            // the incident's IsSelected subscription.
            Disposables.Remove(_incidentSubscriptions[incident]);
            _incidentSubscriptions.Remove(incident);
        }
    }

    private void SetIncidentsVisibility(bool visible)
    {
        foreach (var incident in Incidents)
        {
            incident.IsVisible = visible;
        }
    }

    protected override void OnSelectedChanged(bool value)
    {
        // Set to true when at least one incident actually changes state. Changed incidents report
        // through their own IsSelected subscriptions, so SelectionChanged is raised here only when
        // none of them changed.
        bool alreadySelected = false;

        foreach (var incident in Incidents)
        {
            if (incident.IsSelected != value)
            {
                alreadySelected = true;
            }

            incident.IsSelected = value;
        }   
        
        if(!alreadySelected)
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

    }

    /// <summary>
    /// Lays the incidents end to end from 0 in collection order: durations 4, 2 and 3 give
    /// positions 0, 4 and 6. It then renumbers them and raises IncidentsArranged.
    /// </summary>
    public void ArrangeInLine()
    {
        double currentPosition = 0;
        Incidents.ForEach(i =>
        {
            i.Position = currentPosition;
            currentPosition += i.Duration;
        });
        RebuildIncidentsIndex();

        IncidentsArranged?.Invoke();
    }

    /// <summary>
    /// Raises IncidentsArranged for callers that positioned the incidents themselves.
    /// </summary>
    public void NotifyIncidentsArranged()
    {
        IncidentsArranged?.Invoke();
    }

    public void SetSuggestedFlaggedColor(string hexColor)
    {
        // Null clears the suggestion. A string that does not parse leaves the previous
        // SuggestedColor unchanged.
        if (hexColor is null)
        {
            SuggestedColor = null;
            return;
        }
        if (SKColor.TryParse(hexColor, out var suggestedColor))
        {
            SuggestedColor = suggestedColor;
        }
    }

    /// <summary>
    /// Tooltip is preferred over Title when it is set.
    /// </summary>
    public virtual IList<string> MultilineDescription =>
    [
        $"Row: {Tooltip ?? Title}",
        $"{ItemsDisplayName}: {TotalCount}",
    ];
}

/// <summary>
/// A row tied to a data item that is fixed at construction.
/// </summary>
public class RowViewModel<TData> : RowViewModel
{
    public TData Data { get; private set; }

    public RowViewModel(TData data)
    {
        Data = data;
    }
}
