using System.Collections.Generic;
using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// A chart of a multi-game chart that groups the chart's events by the grid cell they are placed in
/// (the zone chart and the spray chart); each says which events it places, how, and in which cell.
/// </summary>
public abstract class ZoneSprayGroupChartViewModel : ZoneSprayLegendChartViewModel
{
    private readonly HMPitchUISettings _uiSettings;
    private ReactiveList<HMPitchGroup> _items = new();
    private bool _isLegendVisible;

    protected ZoneSprayGroupChartViewModel(ZoneSprayVisualizationViewModelBase parent, IChartsSettingsService settings)
    {
        ArgumentNullException.ThrowIfNull(parent);
        ArgumentNullException.ThrowIfNull(settings);
        Parent = parent;
        _uiSettings = new HMPitchUISettings(settings.PitchTypeToBrush, settings.HitResultToBrush)
        {
            SizeIndexesDimensions = settings.PitchChartSizeDimensions,
            Brushes = settings.PitchChartBrushSet.Brushes
        };
    }

    public ZoneSprayVisualizationViewModelBase Parent { get; }

    public IReadOnlyReactiveList<HMPitchGroup> Items => _items;

    protected override bool GetIsLegendVisible() => _isLegendVisible;

    protected override void SetIsLegendVisible(bool value) => _isLegendVisible = value;

    /// <summary>
    /// A chart given a model that already holds its events (its screen's view made again on coming
    /// back to it) groups them at once; a new chart's model is grouped when its data has loaded.
    /// </summary>
    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        ProcessData();
    }

    /// <summary>The event has the point this chart places it by.</summary>
    protected abstract bool HasPoint(IAtBatEventEx atBatEvent);

    /// <summary>Sets the event's on-screen position(s) from its point.</summary>
    protected abstract void PlaceEvent(IAtBatEventEx atBatEvent);

    /// <summary>The grid cell of a placed event.</summary>
    protected abstract HMCell GetCell(IAtBatEventEx atBatEvent);

    /// <summary>Groups the chart's events that have a point by the cell they fall in.</summary>
    public void ProcessData()
    {
        var groups = new Dictionary<HMCell, HMPitchGroup>();
        if (Model != null)
        {
            foreach (var atBatEvent in Model.AllPitches)
            {
                if (!HasPoint(atBatEvent))
                    continue;

                PlaceEvent(atBatEvent);
                var cell = GetCell(atBatEvent);
                if (!groups.TryGetValue(cell, out var group))
                {
                    groups[cell] = group = new HMPitchGroup(cell)
                    {
                        UISettings = _uiSettings,
                        VisualPosition = new RelativePoint(cell.Middle, RelativeUnit.Absolute)
                    };
                }

                atBatEvent.Group = group;
                group.Pitches.Add(atBatEvent);
            }
        }

        _items = new ReactiveList<HMPitchGroup>(groups.Values);
        this.RaisePropertyChanged(nameof(Items));
        FilterApplied();
    }

    /// <summary>The groups recount their visible events after a data or visual filter change.</summary>
    public void FilterApplied()
    {
        foreach (var group in _items)
            group.StateChanged();
    }

    /// <summary>When the grid settings change the cells move, so the groups and events are placed again.</summary>
    protected void UpdatePositions()
    {
        foreach (var group in _items)
        {
            group.VisualPosition = new RelativePoint(group.Cell.Middle, RelativeUnit.Absolute);
            foreach (var atBatEvent in group.Pitches)
                PlaceEvent(atBatEvent);
        }
    }
}
