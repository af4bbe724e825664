namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents safe or advancing baserunner movements.
    /// </summary>
    public enum BaserunnerMovementSafeOption : int
    {
        /// <summary>
        /// Only None is fixed; later members number from 1, so inserting one renumbers the rest.
        /// </summary>
        None = 0,
        StolenBase,
        StolenBaseError,
        PickoffStolenBase,
        DefensiveIndifference,
        AdvanceOnThrow,
        PassedBall,
        WildPitch,
        StretchSafe,
        OtherNonBipSafe,
    }
}
