/*
 * Groups practice at-bat events into spray-chart heat-map cells and keeps their selection state
 * and pixel positions in step with the grid. Initialize stores the event array, maps each event's
 * hit fall position to a grid cell, and builds one group per cell. FilterApplied then refreshes
 * each group and recomputes the distinct hit trajectories on show. Selection comes from the chart
 * through HandlePitchSelectionChanged, which remembers what it selected so the next call can clear
 * it, or from the game state provider's selected pitch, which marks only the matching event. A
 * change to the grid's input settings recomputes every visual position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Common;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.Core.ViewModels.Practice;

public sealed partial class PracticeSprayChartViewModel : ViewModelBase
{
    /// <summary>
    /// Null until Initialize runs. HandlePitchSelectionChanged returns early while it is null, and
    /// ProcessData_Cells enumerates it directly.
    /// </summary>
    private Pelberia.Baseball.Core.UIModel.PracticeAtBatEventEx[] _model;

    private readonly Pelberia.Baseball.Core.UIModel.HMPitchUISettings _uiSettings;


    public SprayHMGrid HMGrid { get; }

    /// <summary>
    /// Events and groups set by the last HandlePitchSelectionChanged call; each call clears them
    /// before it applies the new selection.
    /// </summary>
    private List<UIModel.IPracticeAtBatEventEx> _previousSelection = new();
    private readonly List<UIModel.PracticePitchGroup> _previousSelectionGroups = new();
    /// <summary>
    /// Makes HandlePitchSelectionChanged ignore any call that arrives while a previous call is
    /// still running.
    /// </summary>
    private bool _selectionProcessActive;

    private readonly Baseball.Core.Services.Telemetry.ISingleGameTelemetry _singleGameTelemetry;
    private readonly Baseball.Core.Services.IPracticeGameStateProvider _stateProvider;
    internal PracticeSprayChartViewModel(Baseball.Core.Services.IChartsSettingsService chartSettings, Baseball.Core.Services.IPracticeGameStateProvider stateProvider, Baseball.Core.Services.IConfigurationProvider configurationProvider, Pelberia.Baseball.Core.Services.Telemetry.ISingleGameTelemetry singleGameTelemetry)
    {
        // The grid is created before the WhenAnyValue subscription below, so the subscription has
        // a grid to observe.
        HMGrid = new SprayHMGrid
        {
            InputSettings = Pelberia.Core.HeatMap.HMGridFactory.CreateSprayChartDefaultSettings(new Avalonia.Rect(0, 0, 300, 300)),
        };
        ArgumentNullException.ThrowIfNull(singleGameTelemetry);
        _stateProvider = stateProvider;
        _singleGameTelemetry = singleGameTelemetry;
        this.IsBaseball = configurationProvider.IsBaseball;

        _uiSettings = new Baseball.Core.UIModel.HMPitchUISettings(chartSettings.PitchTypeToBrush, chartSettings.HitResultToBrush)
        {
            SizeIndexesDimensions = chartSettings.PitchChartSizeDimensions,
            Brushes = chartSettings.PitchChartBrushSet.Brushes
        };

        // WhenAnyValue emits the current value as soon as it is subscribed, so UpdatePositions
        // runs once here while Items is still empty and does nothing. It runs again on every later
        // InputSettings change.
        this.HMGrid.WhenAnyValue(g => g.InputSettings).Subscribe(_ =>
        {
            UpdatePositions();
        }).DisposeWith(this);

        stateProvider.SelectedPitchViewModelWrapper.Listen(this, HandleSelectedPitch).DisposeWith(this);

        // Lists every HitTrajectory value for the legend whatever the data holds, unlike
        // HitResults, which only lists trajectories present in visible pitches.
        LegendItems = Baseball.UIModel.ModelEnumHelper.GetEnumValuesForUI<Baseball.Model.Games.HitTrajectory>();
    }

    public void ProcessData()
    {
        ProcessData_Cells();
    }

    /// <summary>
    /// First undoes the previous selection, then applies either whole groups or single events.
    /// Groups from the last call that are absent from newGroup are deselected; groups still present
    /// are left for the group path to reselect.
    /// </summary>
    public void HandlePitchSelectionChanged(IEnumerable<Pelberia.Baseball.Core.UIModel.PracticePitchGroup> oldGroup, IEnumerable<Pelberia.Baseball.Core.UIModel.PracticePitchGroup> newGroup, IEnumerable<Baseball.Core.UIModel.IPracticeAtBatEventEx> oldSelected, IEnumerable<Baseball.Core.UIModel.IPracticeAtBatEventEx> newSelected, bool groupSelection)
    {
        if (_selectionProcessActive || _model == null)
        {
            return;
        }


        _selectionProcessActive = true;

        foreach (var atBatEvent in _previousSelection)
        {
            {
                atBatEvent.IsSelected = false;
            }
        }

        _previousSelection.Clear();

        var deselectedGroups = _previousSelectionGroups
            .Except(newGroup).ToArray();
        foreach (var group in
                 deselectedGroups)
        {
            {
                group.IsSelected = false;
            }
        }

        _previousSelectionGroups.Clear();

        if (groupSelection)
        {
            // Groups that left the selection are cleared together with their pitches. The new
            // groups and all their pitches are then set and recorded for the next call.
            SelectGroups(oldGroup.Except(newGroup), false);
            SelectGroups(newGroup, true, _previousSelection, _previousSelectionGroups);
        }
        else
        {

            if (oldSelected != null)
            {
                // When the caller reports no old events but does report new ones, the old set
                // becomes every model event still selected and not in newSelected. For example,
                // with A and B selected and newSelected {C}, A and B are cleared and C is set.
                if (!oldSelected.Any() && newSelected != null && newSelected.Any())
                {
                    oldSelected = _model.Where(p => p.IsSelected && !newSelected.Contains(p)); ;
                }

                foreach (var atBatEvent in oldSelected)
                {
                    {
                        atBatEvent.IsSelected = false;

                    }
                }
            }

            if (newSelected != null)
            {
                foreach (var atBatEvent in newSelected)
                {
                    {
                        atBatEvent.IsSelected = true;
                        _previousSelection.Add(atBatEvent);
                    }
                }
            }
        }


        _selectionProcessActive = false;

        // Telemetry counts newSelected even in group mode. In that mode it fires only if the
        // caller also passed a non-empty newSelected.
        if (newSelected != null && newSelected.Any())
        {
            TrackSprayChartSelectionChanged(newSelected.Count(), groupSelection);
        }
    }

    private void TrackSprayChartSelectionChanged(int selectedCount, bool groupSelection)
    {
        var currentGame = _stateProvider.Game.GetCurrentOrDefault();
        // The payload reads like "group:3" or "pitch:1". It is formatted with the invariant
        // culture so the count does not depend on the user's locale.
        Baseball.Core.Services.Telemetry.GameTelemetryHelper.Track(
            _singleGameTelemetry,
            currentGame,
            "sprayChartSelectionChanged",
            "User changed spray chart pitch selection",
            string.Create(System.Globalization.CultureInfo.InvariantCulture, $"{(groupSelection ? "group" : "pitch")}:{selectedCount}"));
    }

    /// <summary>
    /// Events without a hit fall position are skipped and get no group. Each event's converted
    /// pixel point picks a cell, and all events in the same cell share one group placed at the
    /// cell's middle. For example, two events landing in one cell produce a single group whose
    /// Pitches holds both.
    /// </summary>
    private void ProcessData_Cells()
    {
        var grid = HMGrid;

        var groups = new Dictionary<Pelberia.Core.HeatMap.HMCell, Pelberia.Baseball.Core.UIModel.HMPracticePitchGroup>();
        foreach (var atBatEvent in _model)
        {
            if (atBatEvent.HasHitFallPosition)
            {
                var cell = grid.GetCellForPoint(grid.FromUnitsToPixelsForSprayChart(atBatEvent.HitFallPositionStart, atBatEvent.HitFallPosition, atBatEvent.IsOldFieldPositionFormat), false);

                // Sets the event's own landing and start points, alongside grouping it by cell.
                UpdatePitchVisualHitFallPosition(grid, atBatEvent);

                if (!groups.TryGetValue(cell, out var group))
                {
                    groups[cell] = group = new UIModel.HMPracticePitchGroup(cell)
                    {
                        UISettings = _uiSettings,
                        VisualPosition = new RelativePoint(cell.Middle, RelativeUnit.Absolute)
                    };
                }

                atBatEvent.Group = group;
                group.Pitches.Add(atBatEvent);
            }
        }

        // Swaps the list contents for the new groups in one call.
        _items.Replace(groups.Values);
    }

    public void FilterApplied()
    {
        FilterApplied_Cells();
    }

    private void FilterApplied_Cells()
    {
        foreach (var pitchGroup in Items)
        {
            // Each group refreshes its own state first, so the IsVisible, IsDisabled and
            // VisiblePitches values read by UpdateHitResults are current.
            pitchGroup.StateChanged();
        }

        UpdateHitResults();
    }

    private void UpdateHitResults()
    {
        // Takes the SessionHitTrajectory of each enabled, visible pitch inside each visible,
        // enabled group. It removes duplicates and sorts by the enum's order, so three pitches
        // with trajectories B, A and B yield [A, B].
        HitResults = Items
            .Where(v => v.IsVisible && v.IsDisabled == false)
            .SelectMany(v => v.VisiblePitches.Where(p => p.IsDisabled == false).Select(p => p.Pitch.SessionHitTrajectory))
            .Distinct()
            .OrderBy(r => r)
            .ToArray();
    }

    public IReadOnlyReactiveList<UIModel.HMPracticePitchGroup> Items { get { return _items; } }
    private ReactiveList<UIModel.HMPracticePitchGroup> _items = new ReactiveList<UIModel.HMPracticePitchGroup>();

    [Reactive] public partial IEnumerable<Baseball.Model.Games.HitTrajectory> HitResults { get; set; }

    public IEnumerable<Baseball.Model.Games.HitTrajectory> LegendItems { get; }

    public bool IsBaseball { get; set; }

    public void Initialize(Pelberia.Baseball.Core.UIModel.PracticeAtBatEventEx[] pitches)
    {
        _model = pitches;
        // Items returns this field, so replacing it drops the old groups. The PropertyChanged
        // raised at the end lets bindings move to the new list.
        _items = new ReactiveList<UIModel.HMPracticePitchGroup>();

        if (Items.Count == 0)
        {
            ProcessData();

            FilterApplied();
        }

        // Also runs inside FilterApplied; calling it here keeps HitResults current on this path as
        // well.
        UpdateHitResults();
        this.RaisePropertyChanged(nameof(Items));
    }

    private void UpdatePositions()
    {
        var grid = HMGrid;
        foreach (var group in Items)
        {
            // Only positions are recomputed; events keep the group assigned in ProcessData_Cells
            // even if the new settings would place them in another cell.
            group.VisualPosition = new RelativePoint(group.Cell.Middle, RelativeUnit.Absolute);

            foreach (var ev in group.Pitches)
            {
                // Relies on every entry in Pitches being a PracticeAtBatEventEx, as
                // ProcessData_Cells adds them.
                UpdatePitchVisualHitFallPosition(grid, (Pelberia.Baseball.Core.UIModel.PracticeAtBatEventEx)ev);
            }
        }
    }

    private static void UpdatePitchVisualHitFallPosition(SprayHMGrid grid, Pelberia.Baseball.Core.UIModel.PracticeAtBatEventEx atBatEvent)
    {
        // The landing point depends on both the start and the fall position plus the old-format
        // flag.
        var point = grid.FromUnitsToPixelsForSprayChart(atBatEvent.HitFallPositionStart, atBatEvent.HitFallPosition, atBatEvent.IsOldFieldPositionFormat);
        atBatEvent.VisualHitFallPosition = new RelativePoint(point, RelativeUnit.Absolute);

        // Posição start serve para a linha
        point = grid.FromUnitsToPixelsForSprayChart(atBatEvent.HitFallPositionStart, atBatEvent.HitFallPositionStart, atBatEvent.IsOldFieldPositionFormat);
        atBatEvent.VisualHitFallPositionStart = new RelativePoint(point, RelativeUnit.Absolute);
    }

    /// <summary>
    /// Deselects every group and its events, then resets the list so bound views refresh.
    /// _previousSelection is not touched here.
    /// </summary>
    internal void ClearSelection()
    {
        foreach (var group in _items)
        {
            this.SelectPitchGroup(group, false);
        }

        _items.Reset();
    }

    private void SelectPitchGroup(Pelberia.Baseball.Core.UIModel.PracticePitchGroup group, bool selected)
    {
        group.IsSelected = selected;
        foreach (var atBatEvent in group.Pitches)
        {
            {
                atBatEvent.IsSelected = selected;
            }
        }
    }

    /// <summary>
    /// The optional lists collect what was changed. Passing null, as the deselect call does, skips
    /// collecting.
    /// </summary>
    private static void SelectGroups(IEnumerable<Pelberia.Baseball.Core.UIModel.PracticePitchGroup> groups, bool value, List<Pelberia.Baseball.Core.UIModel.IPracticeAtBatEventEx> selection = null, List<Baseball.Core.UIModel.PracticePitchGroup> groupSelection = null)
    {
        foreach (var group in groups)
        {
            group.IsSelected = value;
            groupSelection?.Add(group);
            foreach (var ev in group.Pitches)
            {
                ev.IsSelected = value;
                selection?.Add(ev);

            }
        }
    }


    private void HandleSelectedPitch(Baseball.Core.ViewModels.Games.PitchViewModelWrapper wrapper)
    {
        // A null wrapper gives a null refPitch. SelectSinglePitch then deselects every event whose
        // Pitch is not null.
        var refPitch = wrapper?.Model;
        SelectSinglePitch(refPitch);
    }

    /// <summary>
    /// Compares each event's Pitch with == and leaves group IsSelected unchanged. The final Reset
    /// notifies views, because only properties of items inside the list changed.
    /// </summary>
    private void SelectSinglePitch(Baseball.Model.Games.Pitch refPitch)
    {
        foreach (var group in _items)
        {
            foreach (var atBatEvent in group.Pitches)
            {
                atBatEvent.IsSelected = atBatEvent.Pitch == refPitch;
            }
        }

        _items.Reset();
    }
}
