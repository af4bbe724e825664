/*
 * Small extension helpers for cache state and export content. One tells whether caching has
 * reached a final outcome, one maps a media sync job state onto the editor's cache states, and two
 * tell whether exported content carries a trim or a cut.
 */
using Pelberia.Client.Media;

namespace Pelberia.Editor.Model.Content.Interfaces
{
    public static class CacheStateExtensions
    {
        /// <summary>
        /// True for both final outcomes, success and failure; any other state gives false.
        /// </summary>
        public static bool IsCompleted(this CacheState state) => state == CacheState.Cached || state == CacheState.FailedToCache;

        /// <summary>
        /// Every job state other than Cached and FailedToCache maps to NotCached.
        /// </summary>
        public static CacheState ToCacheState(this MediaSyncJobState state) => state switch
        {
            MediaSyncJobState.Cached => CacheState.Cached,
            MediaSyncJobState.FailedToCache => CacheState.FailedToCache,
            _ => CacheState.NotCached
        };
    }

    public static class IExportContentExtensions
    {
        public static bool HasTrim(this IExportContent content) => content.TrimInTime != null || content.TrimOutTime != null;

        /// <summary>
        /// A cut needs IPlaybackTimings, so content without it never reports one.
        /// </summary>
        public static bool HasCut(this IExportContent content)
        {
            if (content is IPlaybackTimings timings)
            {
                return timings.StartTime != null || timings.EndTime != null;
            }

            return false;
        }
    }
}
