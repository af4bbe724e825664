namespace LanvaLix.Baseball.Consolidated
{
    /// <summary>
    /// A logged event of a baseball game.
    /// </summary>
    public class BaseballEventEntity : BatballEventEntity
    {
    }
}
