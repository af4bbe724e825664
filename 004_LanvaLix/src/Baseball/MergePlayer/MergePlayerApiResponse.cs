namespace LanvaLix.Baseball
{
    /// <summary>
    /// The service's answer to a request to merge two players.
    /// </summary>
    public class MergePlayerApiResponse
    {
    }
}
