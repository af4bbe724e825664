namespace Pelberia.VideoPlayer.Core
{
    /// <summary>
    /// Indicates how a value/position is reached based on playback direction/speed.
    /// </summary>
    public enum VideoPlayerTimeMarkerDirection
    {
        /// <summary>
        /// Both is zero, so it is the default and markers fire in either direction unless set
        /// otherwise.
        /// </summary>
        Both = 0,
        Forward = 1,
        Backwards = 2
    }
}
