namespace Synergy.SynergyAppState
{
    /// <summary>
    /// Whether a list a state holds (spaces, rooms, meetings) can be shown. The scripts name the
    /// loaded state Valid, AVAILABLE, Available, Done or Ready, and the failed one Error or
    /// UNAVAILABLE: one value each here. OUTDATED marks a shown list that is about to change.
    /// </summary>
    public enum Availability
    {
        NotAvailable,
        Busy,
        Valid,
        Error,
        OUTDATED,
        GettingResource = Busy,
        AVAILABLE = Valid,
        Available = Valid,
        Done = Valid,
        Ready = Valid,
        UNAVAILABLE = Error,
    }
}
