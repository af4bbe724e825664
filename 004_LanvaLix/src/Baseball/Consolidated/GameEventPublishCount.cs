namespace LanvaLix.Baseball.Consolidated
{
    /// <summary>
    /// How many of a game's logged events are published.
    /// </summary>
    public class GameEventPublishCount
    {
    }
}
