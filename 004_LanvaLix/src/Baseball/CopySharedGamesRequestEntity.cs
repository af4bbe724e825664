namespace LanvaLix.Baseball
{
    /// <summary>
    /// A stored request to copy shared games, polled by its id.
    /// </summary>
    public class CopySharedGamesRequestEntity
    {
    }
}
