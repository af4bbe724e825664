namespace LanvaLix.Baseball
{
    /// <summary>
    /// What a player merge would change in one practice session.
    /// </summary>
    public class MergePlayerSessionSummary
    {
    }
}
