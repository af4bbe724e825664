/*
 * Carries a game id with two lists of asset ids, one to process and one to skip.
 */
using System.Collections.Generic;

namespace LanvaLix.Shared.Operations
{
    public class AddVideoAnalysisJobsCommand
    {
        public List<string> AssetsIdsToProcess { get; set; }

        public List<string> AssetsIdsToSkip { get; set; }

        public string GameId { get; set; }
    }
}
