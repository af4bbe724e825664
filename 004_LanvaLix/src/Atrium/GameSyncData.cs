/*
 * Flat snapshot of a game keyed by plain string ids for teams, conferences, divisions,
 * competition, season, venue and league. It also holds scores, name, UTC time, team names and a
 * deletion flag. GameSyncDiagnosticsData extends it with resolved references and existence checks.
 */
using System;

namespace LanvaLix.Atrium
{
    public class GameSyncData : ApiEntity
    {
        public string HomeTeamId { get; set; }
        public string AwayTeamId { get; set; }
        public string HomeTeamConferenceId { get; set; }
        public string AwayTeamConferenceId { get; set; }
        public string AwayTeamDivisionId { get; set; }
        public string HomeTeamDivisionId { get; set; }
        public string CompetitionId { get; set; }
        public string SeasonId { get; set; }
        public string VenueId { get; set; }
        /// <summary>
        /// Nullable, so an unknown state stays distinct from false.
        /// </summary>
        public bool? BralavanInstalled { get; set; }
        public string LeagueId { get; set; }
        public string VenueTimeZone { get; set; }
        public int HomeScore { get; set; }
        public int AwayScore { get; set; }
        public string Name { get; set; }
        public DateTime Utc { get; set; }
        public string HomeTeamName { get; set; }
        public string AwayTeamName { get; set; }
        public bool IsDeleted { get; set; }
    }
}
