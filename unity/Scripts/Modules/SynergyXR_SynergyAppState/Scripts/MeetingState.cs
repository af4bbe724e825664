namespace Modules.SynergyXR_SynergyAppState.Scripts
{
    /// <summary>
    /// Where a meeting is in time for the user: not started yet, starting within the threshold,
    /// running, or over (Live is the running state's other name).
    /// </summary>
    public enum MeetingState
    {
        InActive,
        NotStartedYet,
        AboutToStart,
        InProgress,
        Ended,
        Live = InProgress,
    }
}
