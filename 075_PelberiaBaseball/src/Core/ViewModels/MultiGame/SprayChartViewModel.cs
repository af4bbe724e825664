/*
 * Places each ball in play that has a fall position on a spray grid, and the base class groups
 * them by the cell they land in. The grid starts with default settings over a 300 by 300 pixel
 * area. When its input settings change, the groups and events are placed again. Each event gets
 * two screen points: where it fell and where it started.
 */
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
public sealed class SprayChartViewModel : ZoneSprayGroupChartViewModel
{
    internal SprayChartViewModel(ZoneSprayVisualizationViewModelBase parent, IMultiEntityStateProvider chartState, IChartsSettingsService settings, IConfigurationProvider configurationProvider)
        : base(parent, settings)
    {
        ArgumentNullException.ThrowIfNull(configurationProvider);
        IsBaseball = configurationProvider.IsBaseball;
        HMGrid = new SprayHMGrid { InputSettings = HMGridFactory.CreateSprayChartDefaultSettings(new Rect(0, 0, 300, 300)) };
        HMGrid.WhenAnyValue(g => g.InputSettings).Subscribe(_ => UpdatePositions()).DisposeWith(this);
    }

    public SprayHMGrid HMGrid { get; }

    public bool IsBaseball { get; }

    /// <summary>
    /// Events without a fall position are neither placed nor grouped.
    /// </summary>
    protected override bool HasPoint(IAtBatEventEx atBatEvent) => atBatEvent.HasHitFallPosition;

    protected override void PlaceEvent(IAtBatEventEx atBatEvent)
    {
        var point = HMGrid.FromUnitsToPixelsForSprayChart(atBatEvent.HitFallPositionStart, atBatEvent.HitFallPosition, IsOldFormat(atBatEvent));
        atBatEvent.VisualHitFallPosition = new RelativePoint(point, RelativeUnit.Absolute);
        // Passing the start as both points gives the start's own pixel point.
        point = HMGrid.FromUnitsToPixelsForSprayChart(atBatEvent.HitFallPositionStart, atBatEvent.HitFallPositionStart, IsOldFormat(atBatEvent));
        atBatEvent.VisualHitFallPositionStart = new RelativePoint(point, RelativeUnit.Absolute);
    }

    /// <summary>
    /// The cell is looked up from the pixel point that PlaceEvent sets, so PlaceEvent must run
    /// first, as ProcessData does.
    /// </summary>
    protected override HMCell GetCell(IAtBatEventEx atBatEvent) => HMGrid.GetCellForPoint(atBatEvent.VisualHitFallPosition.Point, false);

    /// <summary>Game events logged in the old field position format are placed the old way.</summary>
    private static bool IsOldFormat(IAtBatEventEx atBatEvent) => atBatEvent is AtBatEventEx { IsOldFieldPositionFormat: true };
}
