namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining game owner types
    /// </summary>
    public enum GameOwnerType
    {
        /// <summary>
        /// Pelberia
        /// </summary>
        Pelberia = 1,

        /// <summary>
        /// There is no zero member, so an unset owner type is unnamed.
        /// </summary>
        TeamLogger = 2
    }
}
