namespace LanvaLix.Sport
{
    /// <summary>
    /// This will be generic for all sport event types
    /// </summary>
    public interface IGameRef
    {
        /// <summary>
        /// Lets code read the game reference the same way across sports.
        /// </summary>
        GameRef Game { get; set; }
    }
}
