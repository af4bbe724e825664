/*
 * Moves the playhead to a position, either by scrubbing or by seeking.
 */
namespace Pelberia.Editor.Model.Interfaces;

public interface IPlaybackScrubProvider
{
    void ScrubTo(double position);
    void SeekTo(double position);
}
