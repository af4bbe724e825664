namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents count lead or even-count states.
    /// </summary>
    [Flags]
    public enum LeadOption : int
    {
        None = 0,
        HitterAhead = 1 << 0,
        PitcherAhead = 1 << 1,
        /// <summary>
        /// A separate bit (4), so it may be set alongside HitterAhead or Even.
        /// </summary>
        HittersCount = 1 << 2,
        Even = 1 << 3,
    }
}
