namespace LanvaLix.Baseball.Consolidated
{
    /// <summary>
    /// The state of the third logging pass of a game.
    /// </summary>
    public class GameEventPhase3LoggingInfo
    {
    }
}
