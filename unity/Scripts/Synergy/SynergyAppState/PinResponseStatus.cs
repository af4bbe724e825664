namespace Synergy.SynergyAppState
{
    /// <summary>
    /// Where a PIN sent to the backend is: none yet, waiting for the answer, accepted or refused
    /// (the scripts' other names are the same values).
    /// </summary>
    public enum PinResponseStatus
    {
        Idle,
        Pending,
        Valid,
        Invalid,
        Default = Idle,
        InProgress = Pending,
        Success = Valid,
        Error = Invalid,
    }
}
