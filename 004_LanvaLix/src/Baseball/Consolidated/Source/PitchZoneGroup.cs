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

        // Named by the data builders and converters of 077.
        In_Zone = 4,
        One_Ball_Off_Zone = 5,
        Out_Of_Zone = 6,
        Undetermined = 7
    }
}
