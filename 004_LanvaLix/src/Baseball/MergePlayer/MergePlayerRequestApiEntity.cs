namespace LanvaLix.Baseball.MergePlayer
{
    /// <summary>
    /// A stored request to merge two players, polled for its status.
    /// </summary>
    public class MergePlayerRequestApiEntity : ApiEntity
    {
        public MergePlayerStatus Status { get; set; }
    }
}
