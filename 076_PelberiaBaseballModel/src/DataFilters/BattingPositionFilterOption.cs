namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents defensive positions associated with a batter.
    /// </summary>
    public enum BattingPositionFilterOption : int
    {
        None = 0,
        /// <summary>
        /// Positions number implicitly from 1, AsPitcher = 1 through AsPinchHitter = 11.
        /// </summary>
        AsPitcher,
        AsCatcher,
        AsFirstBase,
        AsSecondBase,
        AsThirdBase,
        AsShortStop,
        AsLeftField,
        AsCenterField,
        AsRightField,
        AsDesignatedOrExtraHitterAndPlayer,
        AsPinchHitter
    }
}
