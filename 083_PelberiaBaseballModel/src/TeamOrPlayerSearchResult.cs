/*
 * Holds one search hit, which is a team, a player or a placeholder. The parameterless and error
 * constructors make a placeholder with IsDummyResult set and every text field null. The
 * six-argument constructor makes a team hit, leaving player-only fields null and LastSeasonIid 0.
 * The long constructor fills every field and sets IsPlayer.
 */
using Pelberia.Common;

namespace Pelberia.Baseball.Model
{
    public class TeamOrPlayerSearchResult
    {
        public TeamOrPlayerSearchResult()
        {
            IsDummyResult = true;
        }

        public TeamOrPlayerSearchResult(TeamPlayerSearchError error)
        {
            IsDummyResult = true;
            Error = error;
        }

        /// <summary>
        /// The parameters come in the order id, leagueId, league, lastSeasonId, teamId, team, which
        /// differs from the order the properties are declared in.
        /// </summary>
        public TeamOrPlayerSearchResult(string id, string leagueId, string league, string lastSeasonId, string teamId, string team)
        {
            IsDummyResult = false;
            IsPlayer = false;
            Id = id;
            TeamId = teamId;
            Team = team;
            LastSeasonId = lastSeasonId;
            LeagueId = leagueId;
            League = league;
        }

        public TeamOrPlayerSearchResult(string id, string firstName, string lastName, string position,
            string bats, string throws, int? jerseyNumber, string leagueId, string league,
            string lastSeasonId, uint lastSeasonIid, string teamId, string team)
        {
            IsDummyResult = false;
            IsPlayer = true;
            Id = id;
            TeamId = teamId;
            Team = team;
            LastSeasonId = lastSeasonId;
            LastSeasonIid = lastSeasonIid;
            LeagueId = leagueId;
            League = league;
            FirstName = firstName;
            LastName = lastName;
            Position = position;
            Bats = bats;
            Throws = throws;
            JerseyNumber = jerseyNumber;
        }

        public bool IsDummyResult { get; }
        public TeamPlayerSearchError Error { get; }
        public bool IsPlayer { get; }

        public string Id { get; }
        public string Team { get; }

        public string TeamId { get; }

        public string League { get; }
        public string LeagueId { get; }

        public string LastSeasonId { get; }
        public uint LastSeasonIid { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string Position { get; }
        public string Bats { get; }
        public string Throws { get; }
        public int? JerseyNumber { get; }

        /// <summary>
        /// Player text puts last name, first name, position, bats/throws and the jersey label on
        /// one line, then league and team on a line after a CRLF. Names, league and team are
        /// trimmed, but position and hand codes are not. Other results give "League, Team", which
        /// is ", " for a placeholder.
        /// </summary>
        public override string ToString()
        {
            if (IsPlayer)
            {
                string jerseyNumber = JerseyNumber.ToJerseyNumberLabel(" #");
                return $"{LastName?.Trim()}, {FirstName?.Trim()} {Position} {Bats}/{Throws}{jerseyNumber}\r\n{League?.Trim()}, {Team?.Trim()}";
            }
            
            return $"{League?.Trim()}, {Team?.Trim()}";
        }
    }
}
