using System.Collections.Generic;

namespace LanvaLix.Basketball
{
    /// <summary>
    /// Information about CustomerTags for an event
    /// </summary>
    public class EventTags
    {
        /// <summary>
        /// List of CustomerTag Ids
        /// </summary>
        public List<int> Tag { get; set; }

        /// <summary>
        /// Team id
        /// </summary>
        public int Team { get; set; }

        /// <summary>
        /// User Id
        /// </summary>
        public int User { get; set; }

    }
}
