using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Client.HyperMedia.Playback.Providers
{
    /// <summary>
    /// This is an extension of the LocalResourcePlaybackProvider.  
    /// It is useful when you have content that itself has a fallback path URI, as well as a primary path URI.  
    /// It is also useful for resources like graphics that have filters associated with them.  
    /// Here the Func<string, bool> filterSource contains any logic necessary to trigger the choosing of the fallback path.
    /// </summary>
    public class LocalResourceFallbackPlaybackProvider : LocalResourcePlaybackProvider
    {
        /// <summary>
        /// With no filter given, the fallback path is always tried.
        /// </summary>
        private readonly Func<string, bool> _filterSource = filePath => true;

        public LocalResourceFallbackPlaybackProvider(Func<string, bool> filterSource = null) : base()
        {
            if (filterSource != null)
            {
                _filterSource = filterSource;
            }
        }

        /// <summary>
        /// Content with no fallback path uses the base single-path lookup.
        /// </summary>
        protected override Task<Tuple<bool, UriPlaylistItem>> TrySetPlaybackInternal(IResourceContent content, PlaybackConfiguration configuration, CancellationToken cancellation)
        {
           if(!(content is IResourceFallbackContent fcontent))
           {
              return base.TrySetPlaybackInternal(content, configuration, cancellation);
           }

           cancellation.ThrowIfCancellationRequested();

            return Task.Run(() =>
            {
                // Paths are tried in order, and the first usable local file wins.
                foreach (var path in GetCachePaths(fcontent))
                {
                    cancellation.ThrowIfCancellationRequested();

                    var local = GetLocalFile(path);

                    if (local != null)
                    {
                        var item = GetPlaylistItem<UriPlaylistItem>(content, configuration);
                        item.Uri = local.FullName;

                        return new Tuple<bool, UriPlaylistItem>(true, item);
                    }
                }

                return new Tuple<bool, UriPlaylistItem>(false, null);
            });
        }

        /// <summary>
        /// Yields the primary cache path first, then the fallback path only if the filter accepts
        /// it. Because this is lazy, the fallback is not evaluated when the primary path succeeds.
        /// </summary>
        private IEnumerable<string> GetCachePaths(IResourceFallbackContent content)
        {
            yield return content.GetCachePath();

            if (_filterSource != null && _filterSource(content.GetFallbackCachePath()))
            {
                yield return content.GetFallbackCachePath();
            }
        }
    }
}
