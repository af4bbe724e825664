/*
 * Finalizing encoding returns Success or the encoding-job state that blocked it.
 */
namespace LanvaLix.Operations
{
    public enum FinalizeEncodingResult
    {
        Success = 0,
        HasUnprocessedJobs = 1,
        HasRunningJobs = 2,
        HasFailedJobs = 3,
        NoEncodingJobs = 4
    }
}
