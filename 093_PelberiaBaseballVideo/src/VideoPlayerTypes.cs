using System;
using System.Windows.Input;

namespace Pelberia.Baseball.Video
{
    /// <summary>
    /// One of the players of a side-by-side or multi-angle player.
    /// </summary>
    public interface IChildVideoPlayer : IVideoPlayer
    {
        /// <summary>The overlay adjustments of this player when it is laid over the other one.</summary>
        double ZoomOverlayVideo { get; set; }
        double OpacityOverlayVideo { get; set; }
        double MoveToLeftOrRightOverlayVideo { get; set; }
        double MoveToUpOrDownOverlayVideo { get; set; }

        ICommand ResetAllParamsOverlayPlayerCommand { get; }
        ICommand LeftOrRightMoveVideoCommand { get; }
        ICommand UpOrDownMoveVideoCommand { get; }
        ICommand IncreaseVideoZoomCommand { get; }
        ICommand DecreaseVideoZoomCommand { get; }
        ICommand OpacityVideoCommand { get; }
    }

    /// <summary>
    /// Raised when the playing asset reached its end; handlers decide whether the next asset starts
    /// by itself.
    /// </summary>
    public class AssetEndedEventArgs : EventArgs
    {
        public bool AutoPlayNextAsset { get; set; }
    }

    /// <summary>
    /// A raw bitmap: its size in pixels and its pixel bytes.
    /// </summary>
    public sealed class ImageRawData
    {
        public ImageRawData(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            Data = data ?? Array.Empty<byte>();
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] Data { get; }
    }

    /// <summary>
    /// What a video cache cleanup removes: nothing running, only the video files, everything,
    /// the whole cache, or down to the low limit.
    /// </summary>
    public enum DeleteVideoCacheMode
    {
        None,
        Files,
        All,
        Full,
        UseLowLimit,
    }
}
