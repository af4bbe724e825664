/*
 * Playlist type for team-source edits that adds a recording source, which defaults to all. It
 * always passes false for the snapshot flag, and its equality also compares the recording source.
 */
using LanvaLix.Assets;

namespace Pelberia.Editor.Model;

[TypeKey(TypeKey = "TeamSourceEditPlaylist")]
public sealed class TeamSourceEditPlaylistType : PlaylistType
{
    public TeamSourceEditPlaylistType()
        : this(RecordingSource.All, false, false, PlaylistOpeningModes.None)
    { }

    public TeamSourceEditPlaylistType(RecordingSource recordingSource = RecordingSource.All, bool isReadOnly = false, bool isTransient = false,
        PlaylistOpeningModes openingModes = PlaylistOpeningModes.None)
        : base(isReadOnly, isTransient, false, openingModes)

    {
        RecordingSource = recordingSource;
    }

    public RecordingSource RecordingSource { get; }

    public override bool Equals(object? obj)
    {
        // The class is sealed, so after this check the base's exact-type test also passes.
        if (obj is not TeamSourceEditPlaylistType other)
            return false;
        return base.Equals(obj) &&
               RecordingSource == other.RecordingSource;
    }

    public override int GetHashCode()
    {
        // The recording source is left out of the hash, so instances that differ only in it share
        // a hash code.
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return $"{base.ToString()} RecordingSource: {RecordingSource}";
    }
}
