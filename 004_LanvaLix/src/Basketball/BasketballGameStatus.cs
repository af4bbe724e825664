namespace LanvaLix.Basketball
{
    /// <summary>
    /// Enumerates the possible values of the game status
    /// </summary>
    public enum BasketballGameStatus
    {
        /// <summary>
        /// Hidden is 0, so an unset status reads as Hidden.
        /// </summary>
        Hidden = 0,
        InProgress = 1,
        Over = 2,
        NotAvailable = 3,
        Future = 4,
        Postponed = 5
    }
}
