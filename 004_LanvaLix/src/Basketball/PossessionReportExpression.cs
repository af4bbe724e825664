/*
 * Holds possession report expressions, a separate games-played expression and a partial-games flag
 * that defaults to false.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball
{
    public class PossessionReportExpression
    {
        public List<string> Expressions { get; set; }
        public string GamesPlayedExpression { get; set; }
        public bool IncludePartiallyLoggedGames { get; set; }
    }
}
