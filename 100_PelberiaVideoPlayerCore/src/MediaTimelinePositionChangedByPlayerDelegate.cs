/*
 * Callback signature pairing a player index with that player's media timeline track position.
 */
namespace Pelberia.VideoPlayer.Core
{
    public delegate void MediaTimelinePositionChangedByPlayerDelegate(int playerIndex, MediaTimelineTrackPosition mediaTimelinePosition);
}
