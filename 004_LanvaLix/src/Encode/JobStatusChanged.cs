using System;
namespace LanvaLix.Encode
{
    /// <summary>
    /// One entry in EncodeJob.StatusUpdates, stamped with when the status changed.
    /// </summary>
    public class JobStatusChanged
    {
        /// <summary>
        /// The new job status
        /// </summary>
        public EncodeJobStatus NewStatus { get; set; }

        /// <summary>
        /// When that change occurs
        /// </summary>
        public DateTime Updated { get; set; }
    }
}
