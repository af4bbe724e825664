using System.Collections.Generic;
using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Common;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// The spray chart of a multi-game chart: the chart's balls in play grouped by the field cell
/// where they fell.
/// </summary>
public sealed class SprayChartViewModel : ZoneSprayLegendChartViewModel
{
    private readonly HMPitchUISettings _uiSettings;
    private ReactiveList<HMPitchGroup> _items = new();
    private bool _isLegendVisible;

    internal SprayChartViewModel(ZoneSprayVisualizationViewModelBase parent, IMultiEntityStateProvider chartState, IChartsSettingsService settings, IConfigurationProvider configurationProvider)
    {
        ArgumentNullException.ThrowIfNull(parent);
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        Parent = parent;
        IsBaseball = configurationProvider.IsBaseball;
        HMGrid = new SprayHMGrid { InputSettings = HMGridFactory.CreateSprayChartDefaultSettings(new Rect(0, 0, 300, 300)) };
        _uiSettings = new HMPitchUISettings(settings.PitchTypeToBrush, settings.HitResultToBrush)
        {
            SizeIndexesDimensions = settings.PitchChartSizeDimensions,
            Brushes = settings.PitchChartBrushSet.Brushes
        };

        // When the grid settings change the cells move, so the groups and fall points are placed again.
        HMGrid.WhenAnyValue(g => g.InputSettings).Subscribe(_ => UpdatePositions()).DisposeWith(this);
    }

    public ZoneSprayVisualizationViewModelBase Parent { get; }

    public SprayHMGrid HMGrid { get; }

    public bool IsBaseball { get; }

    public IReadOnlyReactiveList<HMPitchGroup> Items => _items;

    protected override bool GetIsLegendVisible() => _isLegendVisible;

    protected override void SetIsLegendVisible(bool value) => _isLegendVisible = value;

    /// <summary>Groups the chart's events that have a fall point by the field cell it is in.</summary>
    public void ProcessData()
    {
        var groups = new Dictionary<HMCell, HMPitchGroup>();
        if (Model != null)
        {
            foreach (var atBatEvent in Model.AllPitches)
            {
                if (!atBatEvent.HasHitFallPosition)
                    continue;

                UpdateFallPositions(atBatEvent);
                var cell = HMGrid.GetCellForPoint(atBatEvent.VisualHitFallPosition.Point, false);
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

    private void UpdatePositions()
    {
        foreach (var group in _items)
        {
            group.VisualPosition = new RelativePoint(group.Cell.Middle, RelativeUnit.Absolute);
            foreach (var atBatEvent in group.Pitches)
                UpdateFallPositions(atBatEvent);
        }
    }

    private void UpdateFallPositions(IAtBatEventEx atBatEvent)
    {
        var point = HMGrid.FromUnitsToPixelsForSprayChart(atBatEvent.HitFallPositionStart, atBatEvent.HitFallPosition, IsOldFormat(atBatEvent));
        atBatEvent.VisualHitFallPosition = new RelativePoint(point, RelativeUnit.Absolute);
        point = HMGrid.FromUnitsToPixelsForSprayChart(atBatEvent.HitFallPositionStart, atBatEvent.HitFallPositionStart, IsOldFormat(atBatEvent));
        atBatEvent.VisualHitFallPositionStart = new RelativePoint(point, RelativeUnit.Absolute);
    }

    /// <summary>Game events logged in the old field position format are placed the old way.</summary>
    private static bool IsOldFormat(IAtBatEventEx atBatEvent) => atBatEvent is AtBatEventEx { IsOldFieldPositionFormat: true };
}
