/*
 * Read-only playback rate shared by the rate control and player control state interfaces, which
 * both extend it.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IPlaybackRateState
    {
        double PlaybackRate { get; }
    }
}
