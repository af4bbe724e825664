/*
 * Drives a multi-game heat map. Initialize takes season, sub type, league and team identifiers, an
 * offensive flag and a court background. It also takes games, players, zone stats, events and a
 * host. HeatMapZones and HeatMapInfo are the read side, UpdateFilters feeds processed zones back
 * in, and Reset takes no input.
 */
using Pelberia.HeatMap.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using HeatMap.Model.Entities;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Core.ViewModels.HeatMap;

public interface IMGViewModel
{
    IEnumerable<HeatMapZone> HeatMapZones { get; }
    HeatMapInfo HeatMapInfo { get; }

    Task Initialize(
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
        IMGHeatMapHost hmHost);

    void UpdateFilters(IEnumerable<HeatMapZone> processedZones);

    void Reset();
}
