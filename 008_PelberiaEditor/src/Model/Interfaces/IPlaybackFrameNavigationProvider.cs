/*
 * Moves through frames by a signed offset, with separate methods for skipping and scrubbing.
 */
namespace Pelberia.Editor.Model.Interfaces;

public interface IPlaybackFrameNavigationProvider
{
    void SkipFrame(int offset);
    void ScrubFrame(int offset);
}
