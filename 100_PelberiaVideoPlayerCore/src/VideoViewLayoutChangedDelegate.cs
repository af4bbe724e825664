/*
 * Callback signature giving the video view area's left, top, width and height.
 */
namespace Pelberia.VideoPlayer.Core
{
    public delegate void VideoViewLayoutChangedDelegate(double left, double top, double width, double height);
}
