using System;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace LanvaLix.Operations.GameWorkQueue
{
    /// <summary>
    /// Represents a GameWorkQueue item.
    /// </summary>
    public class GameWorkQueueItem : ApiEntity
    {
        /// <summary>
        /// The game linked to this queue item.
        /// </summary>
        public Game Game { get; set; }

        /// <summary>
        /// Indicates whether this is a customer game or not.
        /// </summary>
        public bool IsCustomerGame { get; set; }

        /// <summary>
        /// The job chain linked to this queue item.
        /// </summary>
        public ChainRef JobChain { get; set; }

        /// <summary>
        /// The priority assigned to this queue item.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// The deadline for this queue item.
        /// </summary>
        public DateTime Deadline { get; set; }

        /// <summary>
        /// Indicates whether this queue item has pending changes or not.
        /// </summary>
        public bool HasPendingChanges { get; set; }

        /// <summary>
        /// The game work queue units associated with this queue item.
        /// </summary>
        public GameWorkQueueUnit[] Units { get; set; }
    }
}
