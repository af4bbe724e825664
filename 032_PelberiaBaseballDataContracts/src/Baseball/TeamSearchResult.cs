/*
 * One team search hit: the team, its league, the last season it played and a numeric ResultScore.
 */
using System.Diagnostics.CodeAnalysis;
using Pelberia.Baseball.DataContracts.Baseball;

namespace Pelberia.Baseball.DataContracts.Baseball
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class TeamSearchResult
    {
        /// <summary>
        /// Property names equal their type names, which C# resolves by context.
        /// </summary>
        public LeagueRef LeagueRef { get; set; }
        public BasicMonikerRef LastPlayedSeasonRef { get; set; }
        public TeamRef TeamRef { get; set; }
        
        public double ResultScore { get; set; }
    }
}
