/*
 * Builds the media sync providers the editor uses: three video providers that share one
 * download-stat service, followed by an image provider with its own. The constructor configures
 * the HTTP client builder once, and each video provider receives a factory that builds clients
 * from it on demand. GetProviders creates new provider instances on every call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Media.Services;
using Pelberia.Client.Media.Sync.Services;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.MediaSync;

public class MediaSyncProviderFactory : IMediaSyncProviderFactory
{
  private readonly IDataProvider _dataProvider;
  private readonly IStorageLocator _storageLocator;
  private readonly IRemoteStoragePathBuilderFactory _remoteStoragePathBuilderFactory;
  private readonly ILocalStoragePathBuilderFactory _localStoragePathBuilderFactory;
  private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
  private readonly IHttpClientBuilder _httpClientBuilder;
  protected readonly IMediaFileAnalyzer _mediaFileAnalyzer;
  private readonly IOnline _online;

  public MediaSyncProviderFactory(IDataProvider dataProvider,
                                  IStorageLocator storageLocator,
                                  IRemoteStoragePathBuilderFactory remoteStoragePathBuilderFactory,
                                  ILocalStoragePathBuilderFactory localStoragePathBuilderFactory,
                                  IHttpClientBuilder httpClientBuilder,
                                  IOriginalVideoLinkProvider originalVideoLinkProvider,
                                  IMediaFileAnalyzer mediaFileAnalyzer,
                                  IOnline online)
  {
    _dataProvider = dataProvider;
    _storageLocator = storageLocator;
    _remoteStoragePathBuilderFactory = remoteStoragePathBuilderFactory;
    _localStoragePathBuilderFactory = localStoragePathBuilderFactory;
    _originalVideoLinkProvider = originalVideoLinkProvider;
    // Only the media file analyzer is null-checked here; the other dependencies are stored as
    // given.
    _mediaFileAnalyzer = mediaFileAnalyzer ?? throw new ArgumentNullException(nameof(mediaFileAnalyzer));
    _online = online;
    // The builder chain is applied once and reused by every client built later. With automatic
    // redirects off, a redirect response is returned to the caller instead of being followed.
    _httpClientBuilder = httpClientBuilder
                          .RefreshAccessToken()
                          .Authenticate()
                          .UseHandler(() => new HttpClientHandler() { AllowAutoRedirect = false});
  }

  public virtual IEnumerable<IMediaSyncProvider> GetProviders()
  {
    var providers = new List<IMediaSyncProvider>();

    // In the returned list, the video providers always come before the image provider.
    providers.AddRange(SetupOnlineVideoSyncProvider());
    providers.Add(SetupApiImageSyncProvider());

    return providers;
  }


  private IEnumerable<IMediaSyncProvider> SetupOnlineVideoSyncProvider()
  {
    var logDownloadStatService = new LogDownloadStatService();
    var storageRootPath = _storageLocator.LocalVideoCache;

    return
    [
      // Has to be first as otherwise the base provider picked
      new OnlineVideoSyncProvider(
        storageRootPath,
        _storageLocator.TempRoot,
        logDownloadStatService,
        () => _httpClientBuilder.Build(),
        _mediaFileAnalyzer
      ),
      new OnlineVideoFallbackSyncProvider(
        storageRootPath,
        _storageLocator.TempRoot,
        logDownloadStatService,
        () => _httpClientBuilder.Build(),
        _mediaFileAnalyzer
      ),
      new ManagedDownloadHLSProvider(
        _remoteStoragePathBuilderFactory.Create(),
        _localStoragePathBuilderFactory.Create(permanent: false),
        _localStoragePathBuilderFactory.Create(permanent: true),
        logDownloadStatService,
        _originalVideoLinkProvider,
        _mediaFileAnalyzer,
        _online
      ),
    ];
  }

  private IMediaSyncProvider SetupApiImageSyncProvider()
  {
    // This stat service is separate from the one the video providers share.
    var logDownloadStatService = new LogDownloadStatService();

    return new ApiImageSyncProvider(
      _storageLocator.ImageCache,
      _storageLocator.TempRoot,
      _dataProvider,
      logDownloadStatService,
      _mediaFileAnalyzer
    );
  }
}
