namespace LanvaLix.Baseball
{
    /// <summary>
    /// The service's answer to a request to merge two players.
    /// </summary>
    public class MergePlayerApiResponse
    {
        /// <summary>The id of the merge request, to poll its status with.</summary>
        public string Id { get; set; }
    }
}
