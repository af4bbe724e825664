using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HeatMap.Model.Entities;
using ReactiveUI;
using TelvaRia.Data.Services.HeatMap;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.HeatMap.Model;
using Pelberia.HeatMap.PivotEx;

namespace TelvaRia.Core.ViewModels.HeatMap;

/// <summary>
/// Multi-game heat map stats: the team's shots in court zones, and the per-player, defender,
/// play-type and shot lists the stats view shows, all filtered by the zones' shared filters.
/// </summary>
public class MGViewModel : ReactiveObject, IMGViewModel
{
    private MGViewType _viewType = MGViewType.Players;
    private IEnumerable<MGFGPStatInfoBase> _players = Array.Empty<MGFGPStatInfoBase>();
    private IEnumerable<MGFGPStatInfoBase> _defenders = Array.Empty<MGFGPStatInfoBase>();
    private IEnumerable<MGFGPStatInfoBase> _playTypes = Array.Empty<MGFGPStatInfoBase>();
    private IEnumerable<MGShotStatInfo> _shotList = Array.Empty<MGShotStatInfo>();
    private IEnumerable<MGShotStatInfo> _selectedShotList = Array.Empty<MGShotStatInfo>();
    private HeatMapInfo _heatMapInfo = NewHeatMapInfo(Array.Empty<HeatMapZone>(), Array.Empty<HeatMapShotGame>(), true);
    private Action? _updateFiltersCallback;

    public IEnumerable<HeatMapZone> HeatMapZones => _heatMapInfo.AllHeatMapZones;

    public HeatMapInfo HeatMapInfo
    {
        get => _heatMapInfo;
        private set => this.RaiseAndSetIfChanged(ref _heatMapInfo, value);
    }

    public bool Offensive { get; private set; } = true;

    public MGViewType ViewType
    {
        get => _viewType;
        set => this.RaiseAndSetIfChanged(ref _viewType, value);
    }

    public IEnumerable<MGFGPStatInfoBase> ViewTypePlayers
    {
        get => _players;
        private set => this.RaiseAndSetIfChanged(ref _players, value);
    }

    public IEnumerable<MGFGPStatInfoBase> ViewTypeDefenders
    {
        get => _defenders;
        private set => this.RaiseAndSetIfChanged(ref _defenders, value);
    }

    public IEnumerable<MGFGPStatInfoBase> ViewTypePlayTypes
    {
        get => _playTypes;
        private set => this.RaiseAndSetIfChanged(ref _playTypes, value);
    }

    public IEnumerable<MGShotStatInfo> ViewTypeShotList
    {
        get => _shotList;
        private set => this.RaiseAndSetIfChanged(ref _shotList, value);
    }

    /// <summary>
    /// The shots of the zones selected on the court.
    /// </summary>
    public IEnumerable<MGShotStatInfo> ViewTypeSelectedShotList
    {
        get => _selectedShotList;
        private set => this.RaiseAndSetIfChanged(ref _selectedShotList, value);
    }

    /// <summary>
    /// The view re-applies its current view type through this after each UpdateFilters.
    /// </summary>
    public void SetUpdateFiltersCallback(Action callback) => _updateFiltersCallback = callback;

    public async Task Initialize(
        uint season,
        uint gameSubTypeID,
        uint leagueID,
        uint teamID,
        bool offensive,
        CourtBackgroundLayerType bkType,
        IEnumerable<Game> dbgames,
        IEnumerable<Player> dbplayers,
        IEnumerable<CourtZoneStat> courtZoneStats,
        IEnumerable<ReportEvent> reportEvents,
        IMGHeatMapHost hmHost)
    {
        // The shots are built off the UI thread; the zones need the host's court cells.
        var model = await Task.Run(() => HeatMapModelBuilder.Build(
            new HeatMapModelBuilderInput((int)teamID, offensive, dbgames, dbplayers)));

        var zones = hmHost?.BuildHeatMapZonesFromShots<HeatMapZone>(model.TeamShots) ?? Array.Empty<HeatMapZone>();
        var filtersSource = zones.FirstOrDefault();

        Offensive = offensive;
        var info = NewHeatMapInfo(zones, model.AllGames, offensive);
        info.CopyFiltersFrom(filtersSource);
        foreach (var shot in model.TeamShots)
        {
            info.AllShots.Add(shot);
        }
        // The first pass maps each shot to its zone, which the zone filters read.
        info.FilterShots(null, null, false);

        T Stat<T>(T item, IEnumerable<HeatMapShot> shots) where T : MGStatInfo
        {
            item.CopyFiltersFrom(filtersSource);
            foreach (var shot in shots)
            {
                item.AllShots.Add(shot);
            }
            return item;
        }

        var teamShots = model.TeamShots.ToArray();

        ViewTypePlayers = teamShots.GroupBy(s => s.Player)
            .Select(g => Stat(new MGPlayerStatInfo(g.Key), g)).ToArray();

        ViewTypeDefenders = teamShots.Where(s => s.DefensePlayer != null)
            .GroupBy(s => s.DefensePlayer.iPlayerId)
            .Select(g => Stat(new MGPlayerStatInfo(g.First().DefensePlayer), g)).ToArray();

        ViewTypePlayTypes = HeatMapZoneShotsPredicate.FilterTypePlayTypeInfo
            .Select(p => Stat(new MGPlayTypeStatInfo(p.Key), teamShots.Where(p.Value))).ToArray();

        ViewTypeShotList = zones
            .SelectMany(z => z.AllShots.Select(s => Stat(new MGShotStatInfo(s, z), Array.Empty<HeatMapShot>())))
            .ToArray();
        ViewTypeSelectedShotList = Array.Empty<MGShotStatInfo>();

        HeatMapInfo = info;
        this.RaisePropertyChanged(nameof(HeatMapZones));
        if (hmHost != null)
        {
            hmHost.HeatMapInfo = info;
        }
    }

    /// <summary>
    /// Re-filters the zones, the totals and every list by the shared filters, then lets the view
    /// refresh.
    /// </summary>
    public void UpdateFilters(IEnumerable<HeatMapZone> processedZones)
    {
        foreach (var zone in processedZones)
        {
            zone.FilterAppliedShots(true);
        }

        HeatMapInfo.FilterAppliedShots(true);
        // The zones and shots layers refilter their own zones when the shared filters zone reports a pass.
        HeatMapInfo.FiltersZone?.FilterAppliedShots(true);

        foreach (var item in ViewTypePlayers.Concat(ViewTypeDefenders).Concat(ViewTypePlayTypes))
        {
            item.FilterAppliedShots(true);
        }

        foreach (var item in ViewTypeShotList)
        {
            item.FilterAppliedShots(true);
        }

        var selectedZones = HeatMapZones.Where(z => z.IsSelected).ToHashSet();
        ViewTypeSelectedShotList = ViewTypeShotList.Where(s => selectedZones.Contains(s.HeatMapZone)).ToArray();

        _updateFiltersCallback?.Invoke();
    }

    /// <summary>
    /// Drops the loaded data; the lists and zones are empty until the next Initialize.
    /// </summary>
    public void Reset()
    {
        ViewTypePlayers = Array.Empty<MGFGPStatInfoBase>();
        ViewTypeDefenders = Array.Empty<MGFGPStatInfoBase>();
        ViewTypePlayTypes = Array.Empty<MGFGPStatInfoBase>();
        ViewTypeShotList = Array.Empty<MGShotStatInfo>();
        ViewTypeSelectedShotList = Array.Empty<MGShotStatInfo>();
        HeatMapInfo = NewHeatMapInfo(Array.Empty<HeatMapZone>(), Array.Empty<HeatMapShotGame>(), Offensive);
        this.RaisePropertyChanged(nameof(HeatMapZones));
    }

    private static HeatMapInfo NewHeatMapInfo(IEnumerable<HeatMapZone> zones, IEnumerable<HeatMapShotGame> games, bool offensive)
        => new HeatMapInfo { AllHeatMapZones = zones, Games = games, Offensive = offensive };
}
