/*
 * Extends GameSyncData for diagnostics. Next to the inherited string ids it carries resolved
 * reference objects, then flattened flags telling whether each referenced team, conference,
 * division, venue and league exists or is soft deleted. It also holds the leagues and display
 * names of those related records. Most properties come in home and away pairs, one for each side.
 */
using LanvaLix.Sport;

namespace LanvaLix.Atrium
{
    public class GameSyncDiagnosticsData : GameSyncData
    {
        /* strongly typed */
        public BasicMonikerRef Competition { get; set; }
        public MonikerRef League { get; set; }
        public BasicMonikerRef Venue { get; set; }
        public BasicMonikerRef Season { get; set; }
        /// <summary>
        /// Sport has no matching string id in GameSyncData, and it is the only reference here typed
        /// as a plain DocumentRef.
        /// </summary>
        public DocumentRef Sport { get; set; }
        public TeamRef HomeTeam { get; set; }
        public TeamRef AwayTeam { get; set; }
        public MonikerRef HomeTeamLeague { get; set; }
        public MonikerRef AwayTeamLeague { get; set; }
        public MonikerRef HomeTeamConference { get; set; }
        public MonikerRef HomeTeamDivision { get; set; }
        public MonikerRef AwayTeamConference { get; set; }
        public MonikerRef AwayTeamConDivision { get; set; } // not AwayTeamDivision

        /* flattened */
        public bool HomeTeamExists { get; set; }
        public bool AwayTeamExists { get; set; }
        public bool HomeTeamSoftDeleted { get; set; }
        public bool AwayTeamSoftDeleted { get; set; }
        public bool HomeTeamConferenceExists { get; set; }
        public bool HomeTeamConferenceSoftDeleted { get; set; }
        public bool AwayTeamConferenceExists { get; set; }
        public bool AwayTeamConferenceSoftDeleted { get; set; }
        public bool HomeTeamDivisionExists { get; set; }
        public bool HomeTeamDivisionSoftDeleted { get; set; }
        /// <summary>
        /// Unlike the AwayTeamConDivision reference, these flags use the Division spelling,
        /// matching the home side.
        /// </summary>
        public bool AwayTeamDivisionExists { get; set; }
        public bool AwayTeamDivisionSoftDeleted { get; set; }
        public bool VenueExists { get; set; }
        public bool VenueSoftDeleted { get; set; }
        /// <summary>
        /// These are the leagues of each team's conference and division, kept apart from the team's
        /// own league in HomeTeamLeague and AwayTeamLeague.
        /// </summary>
        public MonikerRef HomeTeamConferenceLeague { get; set; }
        public MonikerRef HomeTeamDivisionLeague { get; set; }
        public MonikerRef AwayTeamConferenceLeague { get; set; }
        public MonikerRef AwayTeamDivisionLeague { get; set; }
        public string AwayTeamConDivisionName { get; set; }
        public string AwayTeamConferenceName { get; set; }
        public string HomeTeamConDivisionName { get; set; }
        public string HomeTeamConferenceName { get; set; }
        public string HomeTeamFullName { get; set; }
        public string AwayTeamFullName { get; set; }

        /* present in games just created by new Atrium-native rest APIs */
        public bool LeagueExists { get; set; }
        public bool LeagueSoftDeleted { get; set; }
        public string LeagueAtriumOrganizationId { get; set; }
    }
}
