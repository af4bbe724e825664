/*
 * Playlist type kept only for reading stored data. Both constructors pass to the sport-specific
 * base a fixed sport identifier string, along with the read-only, transient, snapshot and
 * opening-mode flags.
 */
namespace Pelberia.Editor.Model;

[TypeKey(TypeKey = "BasketballPlaylist")]
[Obsolete("Use SportSpecificPlaylistType instead. Keep this for deserialization only.")]
public sealed class BasketballPlaylistType : SportSpecificPlaylistType
{
    public BasketballPlaylistType() : this(false, false, false, PlaylistOpeningModes.None)
    {
    }

    public BasketballPlaylistType(
        bool isReadOnly = false,
        bool isTransient = false,
        bool isSnapshot = false,
        PlaylistOpeningModes openingModes = PlaylistOpeningModes.None)
        : base("570aaedc46c5d11de0f8c0bc", isReadOnly, isTransient, isSnapshot, openingModes)
    { }
}
