namespace LanvaLix.Basketball
{
    /// <summary>
    /// Team adjusted stat type.
    /// It help to define which team stat we want to get.
    /// </summary>
    public enum TeamAdjustedStatType
    {
        /// <summary>
        /// Zero is left for an unset request. The Offensive and Defensive values of each stat
        /// alternate, with Offensive on the even values and Defensive on the odd ones in the pairs
        /// from 2 to 15.
        /// </summary>
        Unknown = 0,
        
        /// <summary>
        /// Net Points Per Possession
        /// </summary>
        NetPointsPerPossession = 1,

        /// <summary>
        /// Offensive Points Per Possession
        /// </summary>
        OffensivePointsPerPossession = 2,
        
        /// <summary>
        /// Defensive Points Per Possession
        /// </summary>
        DefensivePointsPerPossession = 3,

        /// <summary>
        /// Offensive FG%
        /// </summary>
        OffensiveFgPercent = 4,

        /// <summary>
        /// Defensive FG%
        /// </summary>
        DefensiveFgPercent = 5,

        /// <summary>
        /// Offensive FG% Effective
        /// </summary>
        OffensiveFgPercentEffective = 6,

        /// <summary>
        /// Defensive FG% Effective
        /// </summary>
        DefensiveFgPercentEffective = 7,

        /// <summary>
        /// Offensive Shot Quality
        /// </summary>
        OffensiveShotQuality = 8,

        /// <summary>
        /// Defensive Shot Quality
        /// </summary>
        DefensiveShotQuality = 9,

        /// <summary>
        /// Offensive 3 Points %
        /// </summary>
        Offensive3PointsPercent = 10,

        /// <summary>
        /// Defensive 3 Points %
        /// </summary>
        Defensive3PointsPercent = 11,

        /// <summary>
        /// Offensive Turnover %
        /// </summary>
        OffensiveTurnoverPercent = 12,

        /// <summary>
        /// Defensive Turnover %
        /// </summary>
        DefensiveTurnoverPercent = 13,

        /// <summary>
        /// Offensive Free Throw %
        /// </summary>
        OffensiveFtPercent = 14,

        /// <summary>
        /// Defensive Free Throw %
        /// </summary>
        DefensiveFtPercent = 15
    }
}
