/*
 * Plays stream media content from a remote location and hands playback setup to TrySet of the base
 * class. Availability is decided by resolving the content's asset reference through the remote
 * locator of the injected asset service. It then checks the first remote value that the resolved
 * map yields.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Media;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;

namespace Pelberia.Client.HyperMedia.Playback.Providers;

public class RemoteStreamMediaPlaybackProvider : StreamMediaPlaybackProvider
{
    public RemoteStreamMediaPlaybackProvider(IHyperManagerService assetLocator) : base(assetLocator)
    {
    }

    public override MediaLocationType LocationType => MediaLocationType.Remote;

    protected override async Task<Tuple<bool, PlaylistItem>> TrySetPlaybackInternal(IStreamMediaContent content, PlaybackConfiguration configuration, CancellationToken cancellation)
    {
        return await TrySet(content, configuration, cancellation);
    }

    protected override async Task<bool> IsMediaAvailable(IStreamMediaContent content)
    {
        var mediaSource = content.GetMediaSource();
        // A null map means the asset reference did not resolve, which counts as unavailable.
        var map = await AssetLocator.RemoteLocator.ResolveOneAsync(mediaSource.AssetRef);
        if (map == null)
            return false;

        // Only the first value of Remote is awaited, and if Remote completes with none the task
        // faults instead of returning false. Availability needs that value to be non-null with
        // HasInstance true.
        var remote = await map.Remote.Take(1).ToTask();
        return remote?.HasInstance == true;
    }
}
