namespace Pelberia.Baseball.Data
{
    /// <summary>
    /// None is the first member, so a default OfflineDataMode value is None, not a forced mode.
    /// </summary>
    public enum OfflineDataMode
    {
        None,
        ForcedOnline,
        ForcedOffline,
        Auto,
        Local,
        Offline,
        Online,
        // What a save or an export covers (064's game events and local raw video files).
        ChangesOnly,
        NoData,
        WebDataOnly,
        LocalDataOnly
    }
}
