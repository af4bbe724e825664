/*
 * Pairs a formal media source type with a location type. Both values are set only in the
 * constructor.
 */
namespace Pelberia.Editor.Model.Playback;

public class PlaybackSource
{
    public FormalMediaSourceType Type { get; private set; }
    public MediaLocationType Location { get; private set; }

    public PlaybackSource(
        FormalMediaSourceType type,
        MediaLocationType location)
    {
        Type = type;
        Location = location;
    }
}
