/*
 * Summarises one chain for a game: its ids and title, counts of encoding jobs by state, and the
 * jobs with their video streams.
 */
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class GameChain
    {
        /// <summary>
        /// Starts VideoStreamJobs empty so entries can be appended directly.
        /// </summary>
        public GameChain()
        {
            VideoStreamJobs = new List<VideoStreamJob>();
        }

        public string ChainId { get; set; }

        public string ChainTemplateId { get; set; }

        public string ChainTitle { get; set; }

        /// <summary>
        /// Each count is stored separately; nothing here keeps the completed, failed, unprocessed
        /// and running counts summing to the total.
        /// </summary>
        public int TotalEncodingJobs { get; set; }

        public int CompletedEncodingJobs { get; set; }

        public int FailedEncodingJobs { get; set; }

        public int UnprocessedEncodingJobs { get; set; }

        public int RunningEncodingJobs { get; set; }

        public List<VideoStreamJob> VideoStreamJobs { get; set; }
    }
}
