/*
 * Moves playback to a double position, either by seeking or by scrubbing.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IMediaPlayerSeekControl
    {
        void SeekTo(double position);
        void ScrubTo(double position);
    }
}
