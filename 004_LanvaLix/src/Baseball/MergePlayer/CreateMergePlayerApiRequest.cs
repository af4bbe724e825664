using System.Collections.Generic;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// A request to merge the current player into the new one, with the games and practice
    /// sessions to move.
    /// </summary>
    public class CreateMergePlayerApiRequest
    {
        public string CurrentPlayerId { get; set; }
        public string NewPlayerId { get; set; }
        public List<string> GameIds { get; set; }
        public List<string> PracticeSessionIds { get; set; }
    }
}
