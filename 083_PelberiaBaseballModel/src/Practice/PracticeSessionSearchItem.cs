/*
 * Describes one search hit, which is a team, a player on a team or a label, together with the
 * league, season and session type it came from. Built with no arguments, it is instead a no-result
 * placeholder. ToTeamResult and the copy constructor derive narrower items, and ToString gives the
 * display text. Equality and hashing use only team, player, label and session type, so items from
 * different seasons or leagues compare equal.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.Practice {
    public class PracticeSessionSearchItem {
        public bool NoResult { get; }
        public League League { get; }
        public Season Season { get; }
        public Team Team { get; }
        public Player Player { get; }
        public string Label { get; }
        public PracticeSessionType SessionType { get; }

        /// <summary>
        /// Overridable marker that is false for this class.
        /// </summary>
        public virtual bool IsGroup => false;

        public PracticeSessionSearchItem() {
            NoResult = true;
        }

        /// <summary>
        /// Copies everything except Label, which is always null in the copy.
        /// </summary>
        public PracticeSessionSearchItem(PracticeSessionSearchItem other) {
            NoResult = false;
            League = other.League;
            Season = other.Season;
            Team = other.Team;
            Player = other.Player;
            SessionType = other.SessionType;
            Label = null;
        }

        public PracticeSessionSearchItem(League league,
                                         Season season,
                                         Team team,
                                         Player player,
                                         string label,
                                         PracticeSessionType sessionType) {
            NoResult = false;
            League = league;
            Season = season;
            Team = team;
            Player = player;
            Label = label;
            SessionType = sessionType;
        }

        /// <summary>
        /// Keeps league, season, team and type but drops the player and the label.
        /// </summary>
        public PracticeSessionSearchItem ToTeamResult() {
            var result = new PracticeSessionSearchItem(League, Season, Team, null, null, SessionType);

            return result;
        }

        /// <summary>
        /// Example: player "A B" on team "C" gives "A B (C)"; without a player it gives just the
        /// team name, and without a team an empty string.
        /// </summary>
        public override string ToString() {
            if (Team == null) {
                return string.Empty;
            }

            if (Player != null) {
                return Player.FullName + " (" + Team.FullName + ")";
            }

            return Team.FullName ?? "";
        }

        public override bool Equals(object obj) {
            if (obj is not PracticeSessionSearchItem other) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Null on both sides counts as equal for team and for player; League, Season and
            // NoResult are not compared.
            if (((Team == null && other.Team == null) || (Team != null && other.Team != null && Team.Equals(other.Team))) &&
                ((Player == null && other.Player == null) || (Player != null && other.Player != null && Player.Equals(other.Player))) &&
                Label == other.Label) {
                return SessionType == other.SessionType;
            }

            return false;
        }

        public override int GetHashCode() {
            var teamHashCode = Team == null ? 0 : Team.GetHashCode();
            var playerHashCode = Player == null ? 0 : Player.GetHashCode();
            var labelHashCode = Label == null ? 0 : Label.GetHashCode();

            // XOR of the same four parts that Equals compares, with 0 for nulls, so equal items
            // get equal hashes.
            return teamHashCode ^ playerHashCode ^ labelHashCode ^ (int)SessionType;
        }
    }
}
