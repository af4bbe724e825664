/*
 * Data-only records for a game or session shared between teams. SharedEntity holds the sharing
 * details: who shared it, the target team and league ids, the dates, both teams, league, season,
 * angle counts and version data. SharedGame adds the game id, both scores, the competition, the
 * status and a linked flag. No member has logic, so each list and dictionary property stays null
 * until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// A game or practice session that a team shared with other teams or leagues.
    /// </summary>
    public abstract class SharedEntity : Entity
    {
        public OwnerInfo Owner { get; set; }
        public Team SharedBy { get; set; }
        /// <summary>
        /// Team and league targets are held as plain id strings, unlike Sport, which is an
        /// EntityId.
        /// </summary>
        public List<string> SharedToTeamIds { get; set; }
        public List<string> SharedToLeagueIds { get; set; }
        public List<string> CopiedByTeamIds { get; set; }
        public DateTime ShareDate { get; set; }
        public DateTime GameDate { get; set; }
        public Team AwayTeam { get; set; }
        public Team HomeTeam { get; set; }
        public int DoubleHeader { get; set; }
        public League League { get; set; }
        public Season Season { get; set; }
        public int NumberOfAngles { get; set; }
        public int TotalAnglesCount { get; set; }
        public List<string> SharedAngles { get; set; }
        public EntityId Sport { get; set; }
        public long Version { get; set; }
        public Dictionary<string, long> VersionByTeamIds { get; set; }
    }

    public class SharedGame : SharedEntity
    {
        public string GameId { get; set; }
        public int AwayTeamScore { get; set; }
        public int HomeTeamScore { get; set; }
        public Competition Competition { get; set; }
        public GameLogStatus Status { get; set; }
        public bool IsLinked { get; set; }
    }
}
