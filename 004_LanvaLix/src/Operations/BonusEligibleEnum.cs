namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining phase calc logger bonus configuration
    /// </summary>
    public enum BonusEligibleEnum
    {
        /// <summary>
        /// Not bonus eligible
        /// </summary>
        NotEligible = 0,

        /// <summary>
        /// Eligible for only Phase 1 Bonus
        /// </summary>
        P1Eligible = 1,

        /// <summary>
        /// Eligible for only Phase 2 Bonus
        /// </summary>
        P2Eligible = 2,

        /// <summary>
        /// Eligible for only Phase 3 Bonus
        /// </summary>
        P3Eligible = 3,

        /// <summary>
        /// Bonus Paid
        /// </summary>
        Paid = 4
    }
}
