namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining the different require 'context' of the available
    /// slots.
    /// </summary>
    public enum SlotNumberKind
    {
        /// <summary>
        /// Values are implicit, and Unknown is the default (0).
        /// </summary>
        Unknown,

        UnassignedGames,

        TotalGames,

        PeopleOnShift
    }
}
