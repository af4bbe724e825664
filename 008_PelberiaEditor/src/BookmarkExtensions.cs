/*
 * Checks whether a bookmark lies within a tolerance of a given time, before or after it.
 */
using LanvaLix.Editor;

namespace Pelberia.Editor
{
    public static class BookmarkExtensions
    {
        public static bool IsBookmarkNearTime(this Bookmark bookmark, ulong time, ulong tolerance)
        {
            // Subtracts the smaller time from the larger, so the unsigned difference never wraps;
            // for example, time 100, bookmark 95 and tolerance 5 give true.
            return bookmark.Time <= time ? (bookmark.Time >= time || time - bookmark.Time <= tolerance) : bookmark.Time - time <= tolerance;
        }
    }
}
