/*
 * Playlist type tied to a sport identifier. Equality and hashing extend the base rules with
 * SportId, and ToString appends it.
 */
namespace Pelberia.Editor.Model;

[TypeKey(TypeKey = "SportSpecificPlaylist")]
public class SportSpecificPlaylistType : PlaylistType
{
    public string SportId { get; init; }

    public SportSpecificPlaylistType(
        string sportIdentifier,
        bool isReadOnly = false,
        bool isTransient = false,
        bool isSnapshot = false,
        PlaylistOpeningModes openingModes = PlaylistOpeningModes.None)
        : base(isReadOnly, isTransient, isSnapshot, openingModes)
    {
        SportId = sportIdentifier;
    }

    /// <summary>
    /// Both the base flags and the sport id must match.
    /// </summary>
    protected bool Equals(SportSpecificPlaylistType other)
    {
        return base.Equals(other) && SportId == other.SportId;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Requires the same runtime type, so two types that differ only in subclass never compare
        // equal.
        if (obj.GetType() != GetType()) return false;
        return Equals((SportSpecificPlaylistType)obj);
    }

    public override int GetHashCode()
    {
        // Combines the base hash with the sport id, so types with equal flags but different sports
        // usually hash apart.
        return HashCode.Combine(base.GetHashCode(), SportId);
    }

    public override string ToString()
    {
        return base.ToString() + " SportId: " + SportId;
    }
}
