using System.Collections.Generic;

namespace LanvaLix.Baseball.Consolidated
{
    /// <summary>
    /// A logged event of a game (baseball or softball).
    /// </summary>
    public class BatballEventEntity : ConsolidatedEventEntity
    {
        public GameRef Game { get; set; }
        public string ExternalIdMlbam { get; set; }
        public IEnumerable<string> PitchComAwayTeam { get; set; }
        public IEnumerable<string> PitchComHomeTeam { get; set; }
        public bool? SavePitchResult { get; set; }
    }
}
