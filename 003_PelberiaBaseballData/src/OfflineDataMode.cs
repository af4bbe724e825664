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
        // Local raw video files of the changes only (064's extensions).
        ChangesOnly
    }
}
