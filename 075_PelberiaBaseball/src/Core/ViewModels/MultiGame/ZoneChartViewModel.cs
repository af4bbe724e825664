using System.Collections.Generic;
using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// The strike zone chart of a multi-game chart: the chart's pitches grouped by the zone cell they
/// cross, seen from the pitcher or from behind the plate.
/// </summary>
public sealed class ZoneChartViewModel : ZoneSprayLegendChartViewModel
{
    private readonly HMPitchUISettings _uiSettings;
    private ReactiveList<HMPitchGroup> _items = new();
    private PitchViewPoint _pitchViewPoint;
    private bool _isLegendVisible;

    internal ZoneChartViewModel(ZoneSprayVisualizationViewModelBase parent, IMultiEntityStateProvider chartState, IChartsSettingsService settings)
    {
        ArgumentNullException.ThrowIfNull(parent);
        ArgumentNullException.ThrowIfNull(settings);
        Parent = parent;
        HMGrid = new HMGrid { InputSettings = HMGridFactory.CreateDefaultSettings(new Rect(0, 0, 300, 300)) };
        _uiSettings = new HMPitchUISettings(settings.PitchTypeToBrush, settings.HitResultToBrush)
        {
            SizeIndexesDimensions = settings.PitchChartSizeDimensions,
            Brushes = settings.PitchChartBrushSet.Brushes
        };

        // When the grid settings change the cells move, so the groups and pitches are placed again.
        HMGrid.WhenAnyValue(g => g.InputSettings).Subscribe(_ => UpdatePositions()).DisposeWith(this);
    }

    public ZoneSprayVisualizationViewModelBase Parent { get; }

    public HMGrid HMGrid { get; }

    public IReadOnlyReactiveList<HMPitchGroup> Items => _items;

    public PitchViewPoint PitchViewPoint
    {
        get => _pitchViewPoint;
        set
        {
            this.RaiseAndSetIfChanged(ref _pitchViewPoint, value);
            this.RaisePropertyChanged(nameof(IsCatcherView));
        }
    }

    /// <summary>The zone is seen from behind the plate (the catcher's view) rather than from the mound.</summary>
    public bool IsCatcherView => PitchViewPoint == PitchViewPoint.Batter;

    public ZoneSprayChartPitchViewType PitchViewType => Model?.VisualSettings.PitchViewType ?? default;

    protected override bool GetIsLegendVisible() => _isLegendVisible;

    protected override void SetIsLegendVisible(bool value) => _isLegendVisible = value;

    /// <summary>Groups the chart's pitches with a position by the zone cell they fall in.</summary>
    public void ProcessData()
    {
        var groups = new Dictionary<HMCell, HMPitchGroup>();
        if (Model != null)
        {
            foreach (var atBatEvent in Model.AllPitches)
            {
                if (!atBatEvent.HasPosition)
                    continue;

                var cell = HMGrid.GetCellForPointInUnits(atBatEvent.Position);
                atBatEvent.VisualPosition = new RelativePoint(HMGrid.FromUnitsToPixels(atBatEvent.Position), RelativeUnit.Absolute);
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

    /// <summary>The groups recount their visible pitches after a data or visual filter change.</summary>
    public void FilterApplied()
    {
        foreach (var group in _items)
            group.StateChanged();
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        this.RaisePropertyChanged(nameof(PitchViewType));
        if (Model != null)
            Model.VisualSettings.WhenAnyValue(s => s.PitchViewType)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(PitchViewType)))
                .DisposeWithModel(this);
    }

    private void UpdatePositions()
    {
        foreach (var group in _items)
        {
            group.VisualPosition = new RelativePoint(group.Cell.Middle, RelativeUnit.Absolute);
            foreach (var atBatEvent in group.Pitches)
                atBatEvent.VisualPosition = new RelativePoint(HMGrid.FromUnitsToPixels(atBatEvent.Position), RelativeUnit.Absolute);
        }
    }
}
