namespace LanvaLix.Baseball
{
    /// <summary>
    /// An event that has video.
    /// </summary>
    public interface IVideoEvent
    {
    }
}
