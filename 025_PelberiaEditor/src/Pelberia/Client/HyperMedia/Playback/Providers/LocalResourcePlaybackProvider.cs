/*
 * Plays a resource from a file on local disk. The content's cache path is checked on the thread
 * pool, and a file that exists and can be opened for reading becomes the Uri of a UriPlaylistItem
 * built by the base class's GetPlaylistItem. A missing or unusable file yields a (false, null)
 * tuple instead of an exception. GetLocalFile is also used by the fallback provider to test each
 * of its candidate paths with the same check.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Client.HyperMedia.Playback.Providers
{
    public class LocalResourcePlaybackProvider : StaticMediaPlaybackProvider<UriPlaylistItem>
    {
        /// <summary>
        /// Gets the type of the location.
        /// </summary>
        public override MediaLocationType LocationType => MediaLocationType.Local;

        protected override Task<Tuple<bool, UriPlaylistItem>> TrySetPlaybackInternal(IResourceContent content, PlaybackConfiguration configuration, CancellationToken cancellation)
        {
            var localSource = content.GetCachePath();
            // A null or empty cache path fails at once with an already completed task, so no work
            // is queued.
            if (string.IsNullOrEmpty(localSource))
            {
                return Task.FromResult(new Tuple<bool, UriPlaylistItem>(false, null));
            }

            cancellation.ThrowIfCancellationRequested();

            return Task.Run(() =>
            {
                // Checked again inside the task because cancellation may be requested while the
                // work waits to run.
                cancellation.ThrowIfCancellationRequested();
                var local = GetLocalFile(localSource);

                if (local == null)
                {
                    return new Tuple<bool, UriPlaylistItem>(false, null);
                }

                var item = GetPlaylistItem<UriPlaylistItem>(content, configuration);
                item.Uri = local.FullName;

                return new Tuple<bool, UriPlaylistItem>(true, item);
            });
        }

        /// <summary>
        /// Returns null for a null or empty location, a missing file, or any exception while
        /// opening it, so callers only need a null check.
        /// </summary>
        protected FileInfo GetLocalFile(string location)
        {
            if (string.IsNullOrEmpty(location))
            {
                return null;
            }

            FileInfo localFile = null;

            try
            {
                var filePath = location;
                if (File.Exists(filePath))
                {
                    // Open the file to make sure it is actually usable.
                    using (File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                    }

                    // The FileInfo is made only after the open succeeded, so a non-null result
                    // means the file was readable when checked.
                    localFile = new FileInfo(filePath);
                }
            }
            catch
            {
                // Assume that the file cannot be used.
            }

            return localFile;
        }
    }
}
