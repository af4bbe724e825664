/*
 * Plays resource content from a remote location by turning its single media source into a URI
 * playlist item. When the source is unusable it reports failure and returns no item. Otherwise it
 * fills a playlist item built by the base class with the source's absolute URI.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Client.HyperMedia.Playback.Providers;

public class RemoteResourcePlaybackProvider : StaticMediaPlaybackProvider<UriPlaylistItem>
{
    public override MediaLocationType LocationType => MediaLocationType.Remote;

    protected override Task<Tuple<bool, UriPlaylistItem>> TrySetPlaybackInternal(IResourceContent content, PlaybackConfiguration configuration, CancellationToken cancellation)
    {
        var mediaSource = content.GetMediaSource();

        // Failure is returned as a completed task with a null item, so a missing or relative
        // location raises no exception for the caller.
        if (!IsValidUri(mediaSource)) return Task.FromResult(new Tuple<bool, UriPlaylistItem>(false, null));

        var item = GetPlaylistItem<UriPlaylistItem>(content, configuration);
        // AbsoluteUri is the full escaped string of the Location, including its scheme.
        item.Uri = mediaSource.Location.AbsoluteUri;

        return Task.FromResult(new Tuple<bool, UriPlaylistItem>(true, item));
    }

    /// <summary>
    /// A source with a null or relative Location is reported invalid.
    /// </summary>
    protected bool IsValidUri(IResourceMediaSource mediaSource)
    {
        return mediaSource != null && mediaSource.Location != null && mediaSource.Location.IsAbsoluteUri;
    }
}
