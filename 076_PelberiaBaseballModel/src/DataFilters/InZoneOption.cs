namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents strike-zone classification options.
    /// </summary>
    public enum InZoneOption : int
    {
        None = 0,
        InZone,
        OneBallOffZone,
        OutOfZone,
        /// <summary>
        /// The combined option is implicitly 4; earlier insertions change its value.
        /// </summary>
        OutOfZoneOneBallOffZone,
    }
}
