/*
 * States of an operations job, with explicit numbers from 0 to 13.
 */
namespace LanvaLix.Operations
{
    public enum JobStatus
    {
        Unknown = 0,
        New = 1,
        Claimed = 2,
        Running = 3,
        RetryPending = 4,
        Cancelled = 5,
        Failed = 6,
        Completed = 7,
        Ready = 8,
        Skipped = 9,
        OnHold = 10,
        Overriden = 11,
        Processing = 12,
        /// <summary>
        /// Complete (13) and Completed (7) are distinct values, so a check for one does not match
        /// the other.
        /// </summary>
        Complete = 13
    }
}
