/*
 * Extends the base media sync provider factory with three source-manager providers: local capture
 * ingestion, MP4 ingestion and HLS asset upload. GetProviders builds fresh instances of these
 * through the dependency injection container on every call and merges them after the base list.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.MediaSync;
using Pelberia.SourceManager.Model.Services;
using Pelberia.SourceManager.VMS.Services.Providers;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.Media.Sync;

public class SourceManagerMediaSyncProviderFactory : MediaSyncProviderFactory
{
    private readonly ISourceManagerConfigurationService _sourceManagerConfigurationService;
    private readonly IDependencyInjectionContainer _container;

    #region Ctor
    public SourceManagerMediaSyncProviderFactory(
        IDataProvider dataProvider,
        IStorageLocator storageLocator,
        IRemoteStoragePathBuilderFactory remoteStoragePathBuilderFactory,
        ILocalStoragePathBuilderFactory localStoragePathBuilderFactory,
        IHttpClientBuilder httpClientBuilder,
        ISourceManagerConfigurationService sourceManagerConfigurationService,
        IOriginalVideoLinkProvider originalVideoLinkProvider,
        IOnline online,
        IMediaFileAnalyzer mediaFileAnalyzer,
        IDependencyInjectionContainer container
    ) : base(dataProvider, storageLocator, remoteStoragePathBuilderFactory, localStoragePathBuilderFactory, httpClientBuilder, originalVideoLinkProvider, mediaFileAnalyzer, online)
    {
        _sourceManagerConfigurationService = sourceManagerConfigurationService;
        _container = container;
    }
    #endregion

    public override IEnumerable<IMediaSyncProvider> GetProviders()
    {
        // The log level is read on each call, so a configuration change shows up the next time
        // providers are requested. It reaches the MP4 provider as a named constructor argument
        // whose name is the string that nameof yields.
        var vidSdkLogLevel = _sourceManagerConfigurationService.Configuration.VideoSdkLogLevel;
        // Union keeps the base providers first and drops duplicates by the providers' equality, so
        // a new instance equal to a base provider would appear only once.
        return base.GetProviders().Union(new IMediaSyncProvider[]
        {
            _container.CreateInstance<LocalCaptureIngestionProvider>(),
            _container.CreateInstance<Mp4IngestionProvider>((nameof(vidSdkLogLevel), vidSdkLogLevel)),
            _container.CreateInstance<UploadHlsAssetProvider>()
        });
    }
}
