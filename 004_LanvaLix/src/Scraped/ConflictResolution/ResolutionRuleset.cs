/*
 * A conflict resolution ruleset for one entity kind, a sport and an optional league: a scraper
 * URL, match and resolution rule maps with dynamic values, a weight and an enabled flag.
 */
using System.Collections.Generic;
using LanvaLix.Scraped.Core;

namespace LanvaLix.Scraped.ConflictResolution
{
    public class ResolutionRuleset : ApiEntity
    {
        public ConflictResolutionEntity Entity { get; set; }
        
        public uint? LeagueIid { get; set; }
        
        /// <summary>
        /// The qualifier selects the Sport in LanvaLix.Scraped.Core, because the bare name would
        /// bind to the LanvaLix.Sport namespace first.
        /// </summary>
        public Core.Sport Sport { get; set; }

        public string ScraperUrl { get; set; }

        public Dictionary<string, dynamic> MatchRules { get; set; }

        public Dictionary<string, dynamic> ResolutionRules { get; set; }

        public int ResolutionWeight { get; set; }
        
        public bool Enabled { get; set; }
    }
}
