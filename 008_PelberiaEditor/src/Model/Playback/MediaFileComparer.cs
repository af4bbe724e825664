/*
 * Equality comparer for media files and segments. Two values count as equal exactly when their
 * hash codes match, and null hashes to -1, so two nulls compare equal.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaLix.Assets;

namespace Pelberia.Editor.Model.Playback;

public class MediaFileComparer : IEqualityComparer<MediaFile>, IEqualityComparer<MediaFileSegment>
{
    public bool Equals(MediaFileSegment? x, MediaFileSegment? y) => this.GetHashCode(x) == this.GetHashCode(y);

    public bool Equals(MediaFile? x, MediaFile? y) => this.GetHashCode(x) == this.GetHashCode(y);

    public int GetHashCode([DisallowNull] MediaFileSegment? obj)
    {
        if(obj is null)
        {
            return -1;
        }

        return obj.GetHashCode();
    }

    public int GetHashCode([DisallowNull] MediaFile? obj)
    {
        if(obj is null)
        {
            return -1;
        }

        // A file hashes as its file name does, so two files with the same name compare equal.
        return obj.FileName.GetHashCode();
    }
}
