using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Pelberia.Baseball.Controls.HeatMap.Zones;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Controls.HeatMap;

/// <summary>
/// Represents the event data for a pitch selection change event in a heat map control.
/// </summary>
public class PitchSelectionEventArgs : PitchSelectionEventArgs<IAtBatEventEx,PitchGroup>
{
    public PitchSelectionEventArgs(IEnumerable<PitchGroup> oldgroups, IEnumerable<PitchGroup> newGroups) : base(oldgroups, newGroups)
    { }

    public PitchSelectionEventArgs(IEnumerable<IAtBatEventEx> oldValue, IEnumerable<IAtBatEventEx> newValue) : base(oldValue, newValue)
    { }

}

/// <summary>
/// Represents the event data for a pitch selection change event in a heat map control.
/// The event arguments includes the old and new pitch selection
/// If the selection is a full group selection, the GroupSelection property is true
/// </summary>
/// <typeparam name="TPitch"></typeparam>
/// <typeparam name="TPitchGroup"></typeparam>
public class PitchSelectionEventArgs<TPitch,TPitchGroup> : EventArgs
where TPitch : IAtBatEventWrapperBase
where TPitchGroup : PitchGroupBase<TPitch>
{
    /// <summary>
    /// For pitch group selection
    /// </summary>
    /// <param name="oldgroups"></param>
    /// <param name="newGroups"></param>
    public PitchSelectionEventArgs(IEnumerable<TPitchGroup> oldgroups, IEnumerable<TPitchGroup> newGroups)
    {
        if (oldgroups != null)
        {
            this.OldGroups = oldgroups;
            // OldPitches is a lazy projection over OldGroups, so it reflects the groups' Pitches
            // at enumeration time, not at construction.
            this.OldPitches = OldGroups.SelectMany(g => g.Pitches);
        }
        else
        {
            // A null group list becomes empty sequences, so listeners can enumerate OldGroups and
            // OldPitches without null checks.
            this.OldGroups = Enumerable.Empty<TPitchGroup>();
            this.OldPitches = Enumerable.Empty<TPitch>();
        }

        if (newGroups != null)
        {
            this.NewGroups = newGroups;
            this.NewPitches = newGroups.SelectMany(g => g.Pitches);
        }
        else
        {
            this.NewGroups = Enumerable.Empty<TPitchGroup>();
            this.NewPitches = Enumerable.Empty<TPitch>();
        }

        // Set even when both lists are null, so an empty group selection still counts as a group
        // selection.
        GroupSelection = true;
    }

    /// <summary>
    /// For a pitch zone selection
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    public PitchSelectionEventArgs(IEnumerable<TPitch> oldValue, IEnumerable<TPitch> newValue)
    {
        // Zone and area selections carry no groups; only the pitch lists are filled.
        this.OldGroups = Enumerable.Empty<TPitchGroup>();
        this.NewGroups = Enumerable.Empty<TPitchGroup>();
        // Unlike the group constructor, null pitch lists are stored as given, so OldPitches or
        // NewPitches can be null here.
        this.OldPitches = oldValue;
        this.NewPitches = newValue;
        GroupSelection = false;
    }

    /// <summary>
    /// Indicates that this is a group selection
    /// </summary>
    public bool GroupSelection { get; }
    /// <summary>
    /// The old groups selection
    /// </summary>
    public IEnumerable<TPitchGroup> OldGroups { get; }
    /// <summary>
    /// The new groups selection
    /// </summary>
    public IEnumerable<TPitchGroup> NewGroups { get; }
    /// <summary>
    /// The old pitches selection
    /// </summary>
    public IEnumerable<TPitch> OldPitches { get; }
    /// <summary>
    /// The new pitches selection
    /// </summary>
    public IEnumerable<TPitch> NewPitches { get; }
}

/// <summary>
/// A control that displays a pitch heat map and a strike zone
/// It has a property to indicate if there is catcher view.
/// Area selection is allowed and will automatically change the selection of the pitch groups
/// Selecting a pitch group will automatically change the area selection(this is the left side of the control)
/// </summary>
public class PitchHeatMapStrikeZoneControl : HMPositionListBox
{
    public static readonly DirectProperty<PitchHeatMapStrikeZoneControl, ZoneSprayChartPitchViewType> PitchViewTypeProperty =
        AvaloniaProperty.RegisterDirect<PitchHeatMapStrikeZoneControl, ZoneSprayChartPitchViewType>(nameof(PitchViewType), c => c.PitchViewType,
            (c, v) => c.PitchViewType = v);

    private ZoneSprayChartPitchViewType _pitchViewType;

    public static readonly DirectProperty<PitchHeatMapStrikeZoneControl, bool> IsCatcherViewProperty =
        AvaloniaProperty.RegisterDirect<PitchHeatMapStrikeZoneControl, bool>("IsCatcherView", c => c.IsCatcherView, (c, v) => c.IsCatcherView = v);

    /// <summary>
    /// Sets the active zone group to the current view type
    /// </summary>
    protected void SetActiveZoneGroup()
    {
        // Only view types listed in the mapper have a zone group; any other view type clears the
        // active group.
        if (_pitchTypeToZonesMapper.ContainsKey(PitchViewType))
        {
            var name = _pitchTypeToZonesMapper[PitchViewType];
            // First throws if no group has the mapped name, so the template must supply a zone
            // group called "PitchZonesDefault" once ZoneGroups is filled.
            if (ZoneGroups.Any())
                ActiveZoneGroup = ZoneGroups.First(z => z.Name == name);
        }
        else
        {
            ActiveZoneGroup = null;
        }
    }

    private bool _isCatcherView = false;
    private ScatterPitchesPresenter _scatterPresenter;
    /// <summary>
    /// Looked up by exact key, so a combined flag value such as Zones plus Type finds no entry and
    /// clears the active group.
    /// </summary>
    private Dictionary<ZoneSprayChartPitchViewType, string> _pitchTypeToZonesMapper = new Dictionary<ZoneSprayChartPitchViewType, string>()
        {
            { ZoneSprayChartPitchViewType.Zones, "PitchZonesDefault" }
        };

    public ZoneSprayChartPitchViewType PitchViewType  
    {
        get => _pitchViewType;
        set => SetAndRaise(PitchViewTypeProperty, ref _pitchViewType, value);
    }

    public bool IsCatcherView
    {
        get => _isCatcherView;
        set => SetAndRaise(IsCatcherViewProperty, ref _isCatcherView, value);
    }

    /// <summary>
    /// Disabled elements drop to 0.3 opacity; enabled ones are fully opaque.
    /// </summary>
    public static IValueConverter DisabledToOpacityConverter { get; } =
        new FuncValueConverter<bool, double>(b => b == true ? 0.3 : 1.0);

    /// <summary>
    /// Zone backgrounds stay partly transparent at 0.7 even when enabled, so pitches beneath stay
    /// visible.
    /// </summary>
    public static IValueConverter DisabledToOpacityZoneBkConverter { get; } =
        new FuncValueConverter<bool, double>(b => b == true ? 0.3 : 0.7);

    public static IValueConverter DisabledToStrokeThicknessConverter { get; } =
        new FuncValueConverter<bool, double>(b => b == true ? 0 : 1);

    /// <summary>
    /// HasFlag treats the view type as a flag set, so several views can be active at once.
    /// </summary>
    public static IValueConverter PitchViewTypeTypeToBoolConverter { get; } =
        new FuncValueConverter<ZoneSprayChartPitchViewType, bool>(v => v.HasFlag(ZoneSprayChartPitchViewType.Type));

    public static IValueConverter PitchViewTypeEfficiencyToBoolConverter { get; } =
        new FuncValueConverter<ZoneSprayChartPitchViewType, bool>(v => v.HasFlag(ZoneSprayChartPitchViewType.Efficiency));

    public static IValueConverter CountToBoolConverter { get; } =
        new FuncValueConverter<int, bool>(v => v != 0);
    /// <summary>
    /// Last group selection reported to listeners; compared on each handled press so events fire
    /// only on a real change.
    /// </summary>
    private IEnumerable<PitchGroup> _oldSelection = Enumerable.Empty<PitchGroup>(); 

    public event System.EventHandler<PitchSelectionEventArgs> PitchSelectionChanged;

    static PitchHeatMapStrikeZoneControl()
    {
        SelectedItemsProperty.Changed.AddClassHandler<PitchHeatMapStrikeZoneControl>((c, v) => c.OnSelectedItemsChanged(v));
        SelectedItemProperty.Changed.AddClassHandler<PitchHeatMapStrikeZoneControl>((c, v) => c.OnSelectedItemChanged(v));
    }
    public PitchHeatMapStrikeZoneControl()
    {
        SelectionMode = SelectionMode.Multiple;

        // Skipped while ZoneGroups is empty, because SetActiveZoneGroup would find no group;
        // OnApplyTemplate sets the group again later.
        this.GetObservable(PitchViewTypeProperty).Where(v => ZoneGroups.Any()).Subscribe(v =>
        {
            SetActiveZoneGroup();
        });

        ShowPositionGrid = true;
        ClearSelectionOnNonItemClick = true;
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // Called before the parts are looked up, so a view type without a mapping clears the
        // active group even if ZoneGroups is empty.
        SetActiveZoneGroup();

        // Get throws if the template lacks these named parts, so a custom template must supply
        // "scatterPitchesPresenter" and "PitchZonesDefault".
        _scatterPresenter = e.NameScope.Get<ScatterPitchesPresenter>("scatterPitchesPresenter");
        // Handlers are added on every template application and never removed, so one presenter
        // that is reapplied gets one more subscription each time.
        _scatterPresenter.PitchSelectionChanged+=ChildControlPitchSelectionChanged;
        var zone =  e.NameScope.Get<PitchZonesDefaultControl>("PitchZonesDefault");
        zone.PitchSelectionChanged+=ZonePitchSelectionChanged;

        if (ZoneGroups.Any())
        {
            SetActiveZoneGroup();
        }
    }
    private void ChildControlPitchSelectionChanged(object? sender, PitchSelectionEventArgs<IAtBatEventEx, HMPitchGroup> e)
    {
        // Area selections in the scatter presenter are passed on as pitch-only events, with
        // GroupSelection false and no groups.
        RaisePitchSelectionChanged(new PitchSelectionEventArgs(e.OldPitches,e.NewPitches));
    }

    private void ZonePitchSelectionChanged(object? sender, PitchSelectionEventArgs e)
    {
        RaisePitchSelectionChanged(e);
    }
    private void RaisePitchSelectionChanged(PitchSelectionEventArgs e)
    {
        // Listeners run before the scatter presenter redraws.
        PitchSelectionChanged?.Invoke(this, e);
        NotifyPitchSelectionChanged(e);
    }
    /// <summary>
    /// Notifies the visual renderers that the underlying pitches have changed
    /// </summary>
    public void NotifyPitchSelectionChanged(PitchSelectionEventArgs e)
    {
        _scatterPresenter?.InvalidateRenderer();
    }
    /// <summary>
    /// Clears the current area selection
    /// </summary>
    public void CleanAreaSelection()
    {
        if (_scatterPresenter is null)
            return;
        _scatterPresenter.CleanSelectionArea();
        _scatterPresenter.InvalidateRenderer();
    }

    public void GetSavedAreaSelection()
    {
        if (_scatterPresenter is null)
            return;
        _scatterPresenter.GetSavedSelectionsArea();
    }
    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);

        if (e.Handled)
        {
            // Read only once the base class has handled the press, meaning the press changed or
            // cleared the group selection.
            var newSelection = SelectedItems.Cast<PitchGroup>().ToArray();
            // Clicking an already selected group or an empty area with nothing selected raises no
            // event.
            if (!_oldSelection.IsEquivalentTo(newSelection))
            {
                RaisePitchSelectionChanged(new PitchSelectionEventArgs(_oldSelection, newSelection));
                // Stored as an array, so a later change to SelectedItems does not alter the saved
                // old selection.
                _oldSelection = newSelection;
            }
        }
    }

    private void OnSelectedItemsChanged(AvaloniaPropertyChangedEventArgs v)
    {
    }
    private void OnSelectedItemChanged(AvaloniaPropertyChangedEventArgs v)
    {
    }

    /// <summary>
    /// Returns the area selection in the pitch presenter
    /// </summary>
    /// <returns></returns>
    public Rect GetAreaSelection()
    {
        // Before the template is applied there is no presenter, and an empty Rect is returned.
        return _scatterPresenter?.GetAreaSelection() ?? new Rect();
    }

    /// <summary>
    /// Restores the pitche selection and area
    /// </summary>
    /// <param name="pitches"></param>
    /// <param name="rect"></param>
    public void RestoreSelection(IAtBatEventEx[] pitches, Rect rect)
    {
        // Does nothing before the template is applied; the selection is not kept for later.
        _scatterPresenter?.RestoreSelection(pitches, rect);
    }
}
