/*
 * Carries the season, sub-type, league and team ids, the offensive flag, data collections and host
 * used to set up a heat-map view model, as public fields with no logic.
 */
using System.Collections.Generic;
using HeatMap.Model.Entities;
using Pelberia.HeatMap.Model;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Core.ViewModels.HeatMap
{
    public class MgVMInitParams
    {
        public uint Season;
        public uint GameSubTypeID;
        public uint LeagueID;
        public uint TeamID;
        public bool Offensive;

        public IEnumerable<Game> Dbgames;
        public IEnumerable<Player> Dbplayers;
        public IEnumerable<CourtZoneStat> CourtZoneStats;
        public IEnumerable<ReportEvent> ReportEvents;

        public IHeatMapHost HmHost;
    }
}
