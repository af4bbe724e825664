/*
 * Callback signature receiving the previous VideoState first, then the current one.
 */
namespace Pelberia.VideoPlayer.Core
{
    public delegate void StateChangedDelegate(VideoState previousState, VideoState currentState);
}
