namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents pitcher and hitter handedness matchup options.
    /// </summary>
    public enum HandsMixedOption : int
    {
        None = 0,
        /// <summary>
        /// Pitcher hand first, then hitter hand; the values are 1 to 4.
        /// </summary>
        LHPvsLHH,
        LHPvsRHH,
        RHPvsLHH,
        RHPvsRHH
    }
}
