/*
 * Tokens that name fields and literals in filter expression strings, plus two ready-made
 * conditions. All tokens are lower-case except isHome, which uses mixed case.
 */
namespace TelvaRia.Model.DataFilters.Expressions
{
    public static class ExpressionKeywords
    {
        /// <summary>
        /// Uses the same text as Iid and ExpressionOperators.Greater but is not built from them, so
        /// renaming either of those leaves this string unchanged.
        /// </summary>
        public const string TrueCondition = "iid gt 0";

        /// <summary>
        /// Written as League, the equality operator text and the False literal, again as literal
        /// text rather than references.
        /// </summary>
        public const string FalseCondition = "league eq false";

        public const string Team = "team";

        public const string OffensiveTeam = "offensiveteam";

        public const string DefensiveTeam = "defensiveteam";

        public const string AwayTeam = "awayteam";

        public const string HomeTeam = "hometeam";

        public const string Competition = "competition";

        public const string Conference = "conference";

        public const string Division = "division";

        public const string League = "league";

        public const string Season = "season";

        public const string Top = "top";

        public const string Score = "score";

        public const string True = "true";

        public const string False = "false";

        public const string Averages = "averages";

        public const string Player = "player";

        public const string DefensivePlayer = "defensiveplayer";

        public const string OffensivePlayer = "offensiveplayer";

        public const string PrimaryPlayer = "pplayer";

        public const string RootPlayer = "rootplayer";

        public const string OffensiveLineup = "offensivelineup";

        public const string DefensiveLineup = "defensivelineup";

        public const string Play = "play";

        public const string PlayIds = "plays";

        /// <summary>
        /// Built from PlayIds at compile time, so it gives "plays.0" and follows any change to
        /// PlayIds.
        /// </summary>
        public const string FirstPlayId = PlayIds + ".0";

        public const string ShotResult = "result";

        public const string ShotDistance = "distance";

        public const string ShotType = "shot";

        public const string Game = "game";

        public const string Period = "period";

        public const string Clock = "clock";

        public const string Spread = "spread";

        public const string IsHome = "isHome";

        public const string BallDelivered = "balldelivered";

        public const string Doubled = "doubled";

        public const string FreeThrowAttempt = "ftattempt";

        public const string Iid = "iid";
    }
}
