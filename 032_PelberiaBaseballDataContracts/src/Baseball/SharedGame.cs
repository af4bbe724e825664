/*
 * Records one sharing of a game: who shared it, when, the team and league ids it was shared to,
 * and the teams that copied it. It also carries the game's date, teams, scores, league, season,
 * competition, status and angle counts. A version number is stored both overall and per team id.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.DataContracts.Sport;
using LanvaLix.Sport;

namespace Pelberia.Baseball.DataContracts.Baseball
{
    public class SharedGame : ApiEntity
    {
        public new string GameId { get; set; }
        public BasicMonikerRef SharedBy { get; set; }
        public List<string> SharedToTeamIds { get; set; }
        public DateTime ShareDate { get; set; }
        public List<string> CopiedByTeamIds { get; set; }
        public DateTime GameDate { get; set; }
        public Sport.TeamRef AwayTeam { get; set; }
        public Sport.TeamRef HomeTeam { get; set; }
        public int DoubleHeader { get; set; }
        public int AwayTeamScore { get; set; }
        public int HomeTeamScore { get; set; }
        public MonikerRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public BasicMonikerRef Competition { get; set; }
        public GameStatus Status { get; set; }
        public int NumberOfAngles { get; set; }
        public bool IsLinked { get; set; }
        public DocumentRef Sport { get; set; }
        public List<string> SharedAngles { get; set; }
        public long Version { get; set; }
        /// <summary>
        /// Keyed by team id; Dictionary.Add throws on a duplicate key, while the indexer
        /// overwrites.
        /// </summary>
        public Dictionary<string, long> VersionByTeamIds { get; set; }
        public List<string> SharedToLeagueIds { get; set; }
        public int TotalAnglesCount { get; set; }
    }
}
