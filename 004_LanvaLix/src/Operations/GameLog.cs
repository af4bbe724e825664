/*
 * One log entry for a game, optionally tied to a chain and a job, with its source, message,
 * content type and error count.
 */
using System;

namespace LanvaLix.Operations
{
    public class GameLog : ApiEntity
    {
        public DocumentRef Game { get; set; }
        public ChainRef JobChain { get; set; }
        public JobRef Job { get; set; }
        /// <summary>
        /// EntryDate is nullable, so an entry can exist without a time.
        /// </summary>
        public DateTime? EntryDate { get; set; }
        public GameLogSource Source { get; set; }
        public string Message { get; set; }
        public GameLogContentType ContentType { get; set; }
        public int ErrorCount { get; set; }
    }
}
