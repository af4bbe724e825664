namespace Pelberia.VideoPlayer.Core
{
    /// <summary>
    /// Defines the MultiVideoPlayer seek mode.
    /// </summary>
    public enum MultiVideoPlayerSeekMode
    {
        /// <summary>
        /// All players will seek by the relative timeline position
        /// </summary>
        Timeline,

        /// <summary>
        /// All players will seek by the relative element timeline position (Player_0, Player_1 or Player_2)
        /// </summary>
        Element
    }
}
