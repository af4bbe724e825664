/*
 * Playback source paired with an order value, and all three values are given at construction.
 */
namespace Pelberia.Editor.Model.Playback;

public class PlaybackPriority : PlaybackSource
{
    public uint Order { get; set; }

    public PlaybackPriority(
        FormalMediaSourceType type,
        MediaLocationType location,
        uint order) : base(type, location)
    {
        Order = order;
    }
}
