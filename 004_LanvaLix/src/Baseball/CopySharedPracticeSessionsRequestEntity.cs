namespace LanvaLix.Baseball
{
    /// <summary>
    /// A stored request to copy shared practice sessions, polled by its id.
    /// </summary>
    public class CopySharedPracticeSessionsRequestEntity
    {
    }
}
