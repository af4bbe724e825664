/*
 * Plays remote resources, and tries content that offers several media sources before falling back
 * to the single-source path of the base class. Sources are tried in the order GetMediaSources
 * returns them, and the first with an absolute Location wins. Other content goes straight to the
 * base class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Client.HyperMedia.Playback.Providers;

public class RemoteResourceFallbackPlaybackProvider : RemoteResourcePlaybackProvider
{
    protected override async Task<Tuple<bool, UriPlaylistItem>> TrySetPlaybackInternal(IResourceContent content, PlaybackConfiguration configuration, CancellationToken cancellation)
    {
        if (content is not IResourceFallbackContent fallback)
            return await base.TrySetPlaybackInternal(content, configuration, cancellation);

        foreach (var mediaSource in fallback.GetMediaSources())
            if (IsValidUri(mediaSource))
            {
                // The playlist item is built from the content and configuration; only its Uri
                // comes from the chosen source.
                var item = GetPlaylistItem<UriPlaylistItem>(content, configuration);
                item.Uri = mediaSource.Location.AbsoluteUri;

                return new Tuple<bool, UriPlaylistItem>(true, item);
            }

        // No usable source gives false with a null item, the same result the base class reports
        // for an invalid single source.
        return new Tuple<bool, UriPlaylistItem>(false, null);
    }
}
