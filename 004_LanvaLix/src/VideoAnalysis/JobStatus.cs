/*
 * Job states declared out of numeric order; values skip 5 and 9, and New is 1.
 */
namespace LanvaLix.VideoAnalysis
{
    public enum JobStatus
    {
        New = 1,
        Ready = 8,
        RetryPending = 4,
        Claimed = 2,
        Running = 3,
        EventsPredicted = 10,
        EventsOrdered = 11,
        Completed = 7,
        Failed = 6,
    }
}
