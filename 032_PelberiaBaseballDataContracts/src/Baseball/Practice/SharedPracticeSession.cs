/*
 * Records one sharing of a practice session: who shared it, when, the team and league ids it was
 * shared to, and the teams that copied it. It also carries a copy of the session's type, date,
 * teams, league, season, players and angle counts. A version number is stored both overall and per
 * team id.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.DataContracts.Sport;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;
using PlayerRef = Pelberia.Baseball.DataContracts.Sport.PlayerRef;

namespace Pelberia.Baseball.DataContracts.Baseball.Practice
{
    public class SharedPracticeSession : ApiEntity
    {
        public new string PracticeSessionId { get; set; }
        public BasicMonikerRef SharedBy { get; set; }
        public List<string> SharedToTeamIds { get; set; }
        public DateTime ShareDate { get; set; }
        public List<string> CopiedByTeamIds { get; set; }
        public PracticeSessionType Type { get; set; }
        public DateTime GameDate { get; set; }
        public Sport.TeamRef AwayTeam { get; set; }
        public Sport.TeamRef HomeTeam { get; set; }
        public int DoubleHeader { get; set; }
        public MonikerRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public int NumberOfAngles { get; set; }
        public List<PlayerRef> Players { get; set; }
        public DocumentRef Sport { get; set; }
        public List<string> SharedAngles { get; set; }
        public long Version { get; set; }
        /// <summary>
        /// Keyed by team id; Dictionary.Add throws on a duplicate key, while the indexer overwrites
        /// the existing entry.
        /// </summary>
        public Dictionary<string, long> VersionByTeamIds { get; set; }
        public List<string> SharedToLeagueIds { get; set; }
        public int TotalAnglesCount { get; set; }
    }
}
