/*
 * Bundles the output of a multi-game shot load: zone stats and report events as arrays, and games,
 * shot details, players and team players as read-only collections, all set from outside.
 */
using System.Collections.Generic;

using HeatMap.Model.Entities;


namespace Pelberia.HeatMap.Model
{
    public class MultiGameShotsLoaderResult
    {
        #region Public properties

        public CourtZoneStat[] CourtZoneStats { get; set; }

        public ReportEvent[] ReportEvents { get; set; }       

        public IReadOnlyCollection<Game> Games { get; set; }
        
        public IReadOnlyCollection<GameShotDetails> GameDetails { get; set; }        

        public IReadOnlyCollection<Player> Players { get; set; }

        public IReadOnlyCollection<Player> TeamPlayers { get; set; }

        #endregion
    }
}
