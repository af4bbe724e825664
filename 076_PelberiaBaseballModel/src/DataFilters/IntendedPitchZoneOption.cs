namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents simplified intended pitch-zone direction options.
    /// </summary>
    public enum IntendedPitchZoneOption : int
    {
        None = 0,
        InZone,
        Up,
        Down,
        ArmSide,
        GloveSide,
        /// <summary>
        /// The combined directions take values 6 to 9 and are plain values, not flags.
        /// </summary>
        UpAndArmSide,
        UpAndGloveSide,
        DownAndArmSide,
        DownAndGloveSide,
    }
}
