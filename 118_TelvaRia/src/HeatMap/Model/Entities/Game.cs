using System;
using System.Collections.Generic;
using System.Linq;

namespace HeatMap.Model.Entities
{
    /// <summary>
    /// A game as the heat map service returns it; the loader fills its shots and players.
    /// </summary>
    public class Game
    {
        public uint iGameID { get; set; }
        public string strGameName { get; set; }
        public DateTime dtGameDate { get; set; }
        public uint iTeamIDA { get; set; }
        public uint iTeamIDB { get; set; }
        public string strTeamNameA { get; set; }
        public string strTeamNameB { get; set; }
        public string strTeamShortNameA { get; set; }
        public string strTeamShortNameB { get; set; }
        public uint iLeagueID { get; set; }
        public uint iSeasonTagID { get; set; }
        public bool IsCollege { get; set; }
        public bool IsCanadianCollegeHome { get; set; }

        public List<Shot> lstEvents { get; set; } = new List<Shot>();
        public List<Shot> Shots { get; set; } = new List<Shot>();
        public List<Player> Players { get; set; } = new List<Player>();

        /// <summary>The shots proper: events that are not turnovers.</summary>
        public List<Shot> lstShots => Shots.Where(s => !s.bTurnover).ToList();

        /// <summary>Points each event back at this game.</summary>
        public void InitializeShots()
        {
            foreach (Shot shot in lstEvents.Concat(Shots))
                shot.game = this;
        }

        /// <summary>Resolves the player ids of each event against the given players.</summary>
        public void UpdateGameShotsPlayers(IEnumerable<Player> players)
        {
            Dictionary<uint, Player> byId = new Dictionary<uint, Player>();
            foreach (Player player in players)
                byId.TryAdd(player.iPlayerId, player);

            Player Find(uint id) => id != 0 && byId.TryGetValue(id, out Player p) ? p : null;
            foreach (Shot shot in lstEvents.Concat(Shots).Distinct())
            {
                shot.Player = Find(shot.iPlayerID);
                shot.FromPlayer = Find(shot.iFromPlayerID);
                shot.AssistPlayer = Find(shot.iAssistPlayerID);
                shot.DefensePlayer = Find(shot.iDefensePlayerID);
                shot.SmallDefensePlayer = Find(shot.iSmallDefensePlayerID);
                shot.BigDefensePlayer = Find(shot.iBigDefensePlayerID);
            }
        }
    }
}
