namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents filters that can target either pitchers or batters.
    /// </summary>
    public interface IApplyableToPitcherOrBatter
    {
        /// <summary>
        /// Gets or sets the player type to which the filter applies.
        /// </summary>
        PlayerFilterType ApplyToPlayerType { get; set; }
    }
}
