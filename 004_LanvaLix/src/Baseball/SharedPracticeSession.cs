/*
 * Holds the same share fields and versioning as SharedGame, but for a practice session. It has a
 * session type and player references in place of a competition, scores, a status and a link flag.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// A practice session shared by one team with other teams or leagues, with who copied it.
    /// </summary>
    public class SharedPracticeSession : ApiEntity
    {
        public string PracticeSessionId { get; set; }
        public BasicMonikerRef SharedBy { get; set; }
        public List<string> SharedToTeamIds { get; set; }
        public DateTime ShareDate { get; set; }
        public List<string> CopiedByTeamIds { get; set; }
        public PracticeSessionType Type { get; set; }
        /// <summary>
        /// The session's date is stored under the name GameDate.
        /// </summary>
        public DateTime GameDate { get; set; }
        public TeamRef AwayTeam { get; set; }
        public TeamRef HomeTeam { get; set; }
        public int DoubleHeader { get; set; }
        public MonikerRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public int NumberOfAngles { get; set; }
        /// <summary>
        /// Like the other lists here, Players has no default value, so it is null until it is set.
        /// </summary>
        public List<PlayerRef> Players { get; set; }
        public DocumentRef Sport { get; set; }
        public List<string> SharedAngles { get; set; }
        public long Version { get; set; }
        public Dictionary<string, long> VersionByTeamIds { get; set; }
        public List<string> SharedToLeagueIds { get; set; }
        public int TotalAnglesCount { get; set; }
    }
}
