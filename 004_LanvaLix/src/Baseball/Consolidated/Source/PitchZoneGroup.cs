namespace LanvaLix.Baseball.Consolidated.Source
{
    /// <summary>
    /// Unknown = 0 is the default when the zone is not computed.
    /// </summary>
    public enum PitchZoneGroup
    {
        Unknown = 0,
        InZone = 1,
        OneBallOffZone = 2,
        OutOfZone = 3,
    }
}
