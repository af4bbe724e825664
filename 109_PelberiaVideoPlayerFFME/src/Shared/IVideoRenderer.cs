namespace Pelberia.VideoPlayer.FFME.Shared
{
    using Core;

    /// <summary>
    /// Represents a Video Renderer (e.g. WPF Direct3D or SDL OpenGL)
    /// </summary>
    public interface IVideoRenderer : IMediaRenderer
    {
        /// <summary>
        /// Captures a bitmap of the current video frame being renders, based on the format.
        /// </summary>
        /// <param name="requestedFormat">The requested format.</param>
        /// <returns>capture bitmap of the current video frame being renders</returns>
        ICaptureBitmap CaptureBitmap(CaptureBitmapFormat requestedFormat);
    }
}
