/*
 * Matches media sources by SourceType plus the part of MediaIdentifier before the first ';',
 * ignoring case under the invariant culture; a null input never equals anything and hashes to -1.
 */
using LanvaLix.Editor;

namespace Pelberia.Editor.Data.Model;

public class MediaSourceComparer : IEqualityComparer<MediaSource>
{
    public bool Equals(MediaSource x, MediaSource y)
    {
        if (x is null || y is null)
        {
            return false;
        }
        else if (x is not null && y is not null)
        {
            if (x.SourceType != y.SourceType)
            {
                return false;
            }

            // Example: "ClipA;t=5" and "clipa;t=9" of one SourceType are equal; when there is no
            // ';', the whole identifier is compared.
            return string.Compare(x.MediaIdentifier.Split(';').FirstOrDefault(), y.MediaIdentifier.Split(';').FirstOrDefault(), StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        return false;
    }

    public int GetHashCode(MediaSource obj)
    {
        if (obj is null)
        {
            return -1;
        }

        // Hashes only the first ';'-separated segment, ignoring case, to agree with Equals.
        return obj.SourceType.GetHashCode() ^ StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.MediaIdentifier.Split(';').FirstOrDefault());
    }
}
