namespace LanvaLix.Baseball
{
    /// <summary>
    /// What a player merge would change in one game.
    /// </summary>
    public class MergePlayerGameSummary
    {
    }
}
