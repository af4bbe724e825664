/*
 * Adds a rate setter and a change event to the read-only rate state.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IMediaPlayerRateControl : IPlaybackRateState
    {
        void SetRate(double rate);
        event Action PlaybackRateChanged;
    }
}
