namespace LanvaLix.Operations.PlayerTracking
{
    /// <summary>
    /// Issues that are corrections are always pending to start.
    /// Issues that are corrections should always have a status of Fixed, PartiallyFixed, or Rejected
    /// </summary>
    public enum CVIssueStatus
    {
        /// <summary>
        /// Issue has not been fixed or processed
        /// </summary>
        Pending = 1,

        /// <summary>
        /// Issue fixed through adding X,Y positions
        /// Only used for corrections
        /// </summary>
        Fixed,

        /// <summary>
        /// Issue partially fixed through adding X,Y positions
        /// Only used for corrections
        /// </summary>
        PartiallyFixed,

        /// <summary>
        /// Issue cannot be resolved through adding X,Y positions
        /// Only used for corrections
        /// </summary>
        Rejected,

        /// <summary>
        /// Issue was automatically corrected by logs exceeding declared accuracy threshold
        /// </summary>
        AutoCorrected
    }
}
