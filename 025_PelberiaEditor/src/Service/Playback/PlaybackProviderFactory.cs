/*
 * Chooses a playback provider for a media source type and location type, and is exported through
 * MEF as the provider factory. TryGetProvider returns null for remote locations while the online
 * check reports no connection. Otherwise it defers to a switch that builds a new provider on every
 * call. Stream providers receive the injected asset locator, and resource providers are built
 * without it.
 */
using System.ComponentModel.Composition;
using Pelberia.Client.HyperMedia.Playback.Providers;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Service.Playback;

namespace Pelberia.Editor.Service.Playback;

[Export(typeof(IPlaybackProviderFactory))]
public class PlaybackProviderFactory : IPlaybackProviderFactory
{
    #region Properties

    private readonly IHttpClientBuilder _httpClientBuilder;
    private IOnline Online { get; }
    /// <summary>
    /// This is evaluated on each request, so a change in connection state applies to the next call.
    /// </summary>
    protected virtual bool CanUseRemote => Online.IsConnected;
    protected virtual bool CanUseLocal => true;
    public IHyperManagerService AssetLocator { get; }

    #endregion

    public PlaybackProviderFactory(IHyperManagerService assetLocator, IHttpClientBuilder httpClientBuilder, IOnline online)
    {
        AssetLocator = assetLocator ?? throw new ArgumentNullException(nameof(assetLocator));
        _httpClientBuilder = httpClientBuilder ?? throw new ArgumentNullException(nameof(httpClientBuilder));
        Online = online ?? throw new ArgumentNullException(nameof(online));
    }

    #region Methods

    public IPlaybackProviderBase TryGetProvider(FormalMediaSourceType sourceType, MediaLocationType locationType)
    {
        // Only remote requests depend on the connection; local requests always reach the switch.
        if (!CanUseRemote && locationType == MediaLocationType.Remote) return null;

        return TryGetProviderInternal(sourceType, locationType);
    }

    protected IPlaybackProviderBase TryGetProviderInternal(FormalMediaSourceType sourceType, MediaLocationType locationType)
    {
        switch (sourceType)
        {
            case FormalMediaSourceType.Resource:
                switch (locationType)
                {
                    case MediaLocationType.Local:
                        // The filter accepts only paths ending in .wmv in any casing, such as
                        // Clip.WMV.
                        return new LocalResourceFallbackPlaybackProvider(
                            filterSource: path => path.ToLowerInvariant().EndsWith(".wmv"));

                    case MediaLocationType.Remote:
                        return new RemoteResourceFallbackPlaybackProvider();
                }

                break;

            case FormalMediaSourceType.Stream:
                switch (locationType)
                {
                    case MediaLocationType.Local:
                        return new LocalStreamMediaPlaybackProvider(AssetLocator);

                    case MediaLocationType.Remote:
                        return new RemoteStreamMediaPlaybackProvider(AssetLocator);
                }

                break;
        }
        
        // Unmatched combinations fall through to null, the same result as an offline remote
        // request, so callers must check for it.
        return null;
    }
    #endregion
}
