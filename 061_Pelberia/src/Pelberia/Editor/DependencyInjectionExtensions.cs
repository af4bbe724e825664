/*
 * Registers the source manager's live capture, asset, storage path, upload and sync services in
 * the container, then starts the services that need an explicit start. Most entries map an
 * interface to an implementation type. Factory lambdas build the objects that need configuration,
 * wrapping or a sub-object of another service, and they resolve their dependencies only when
 * invoked. RegisterSourceManagerInfrastructure must run before StartSourceManagerServices, which
 * resolves services registered here.
 */
using Microsoft.Extensions.Logging;
using Pelberia.Asset.UploadService.Client;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Security.Authentication;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.OfflineSupport.Synchronization;
using Pelberia.Data.Queries;
using Pelberia.Data.Storage;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.HyperAsset;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.DialogValues;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.Media.Sync;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.LiveCapture;
using Pelberia.SourceManager.Model.Services;
using Pelberia.SourceManager.VMS.Services;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor
{
    public static partial class DependencyInjectionExtensions
    {
        /// <summary>
        /// The storage block below resolves IAppConfigurationService at once rather than inside a
        /// factory, so that service must already be resolvable when this method is called.
        /// </summary>
        public static void RegisterSourceManagerInfrastructure(this IDependencyInjectionContainer container)
        {
            //live capture
            container.RegisterSingleton<ILiveCaptureStateService, LiveCaptureStateService>();
            container.RegisterSingleton<ILiveCaptureMonitoringService, LiveCaptureMonitoringService>();
            // Builds a chain of wrappers around the VidSdk factory: the public wrapper is added
            // only when IsPublic is set, and the audio-prepending wrapper is always outermost.
            // With IsPublic true the result is NoneAudioPrepending(Public(VidSdk)); with it false,
            // NoneAudioPrepending(VidSdk).
            container.RegisterSingleton<IIngestionSourcesFactory>(() =>
            {
                var config = container.GetService<IAppConfigurationService>();
                IIngestionSourcesFactory res = new VidSdkIngestionSourcesFactory();
                if (config.IsPublic)
                {
                    res = new PublicIngestionSourcesFactory(res);
                }

                res = new NoneAudioPrependingIngestionSourcesFactory(res);
                return res;
            });
            // Dialog values are kept through IStorageManager under the fixed name passed here.
            container.RegisterSingleton<ICreateLiveCaptureDialogValuesStore>(() =>
                new StorageCreateLiveCaptureDialogValuesStore("SynergyEditor", container.GetService<IStorageManager>()));

            // asset management
            container.RegisterSingleton<IAssetManager, AssetManager>();
            container.RegisterSingleton<IAssetsSource, AssetsSource>();
            container.RegisterSingleton<IAssetResolver, AssetResolver>();

            // Asset reads and asset writes come from two different services: reads are the Assets
            // member of IDataProvider, and commands are the Assets member of IDataAggregator.
            container.RegisterSingleton<IDataAssetsProvider>(() => container.GetService<IDataProvider>().Assets);
            container.RegisterSingleton<IDataAssetsCommands>(() => container.GetService<IDataAggregator>().Assets);

            container.RegisterSingleton<IAssetUpdaterService, AssetUpdaterService>();
            container.RegisterSingleton<IAssetMonitorsRepository, AssetMonitorsRepository>();
            container.RegisterSingleton<IAssetSyncProvider, AssetSyncProvider>();
            container.RegisterSingleton<IAssetOperationViewModelFactory, AssetOperationViewModelFactory>();
            container.RegisterSingleton<IAssetViewModelFactory, AssetViewModelFactory>();
            container.RegisterSingleton<IAssetViewModelSharedCommands, AssetViewModelSharedCommands>();
            container.RegisterSingleton<IAssetMetadataPersistenceService, AssetMetadataPersistenceService>();

            {
                container.RegisterSingleton<ILocalCapture>(() => CreateLocalCapture(container));
                // Resolved now, at registration time, and captured by the remote path builder
                // factory lambda below.
                var config = container.GetService<IAppConfigurationService>();

                container.RegisterSingleton<IRemoteStoragePathBuilderFactory>(() =>
                {
                    // VideoDeliveryHost is read when this lambda runs, from the configuration
                    // instance captured above.
                    return new RemoteStoragePathBuilderFactory(config.VideoDeliveryHost);
                });
                // The builder is produced by the registered factory rather than constructed here,
                // so it carries the delivery host given to that factory.
                container.RegisterSingleton<IRemoteStoragePathBuilder>(() =>
                {
                    var factory = container.GetService<IRemoteStoragePathBuilderFactory>();
                    return factory.Create();
                });

                container.RegisterSingleton<ILocalStoragePathBuilderFactory, LocalStoragePathBuilderFactory>();
                // The local builder comes from the registered factory with the argument true.
                container.RegisterSingleton<ILocalStoragePathBuilder>(() =>
                {
                    var factory = container.GetService<ILocalStoragePathBuilderFactory>();
                    return factory.Create(true);
                });

                container.RegisterSingleton<IHyperManagerService, HyperManagerService>();
                container.RegisterSingleton<IHyperManagerLocatorRepository, HyperManagerLocatorRepository>();
            }

            container.RegisterSingleton<IOriginalVideoLinkProvider, OriginalVideoLinkProvider>();

            // The typed logger is built from the container's ILoggerFactory.
            container.RegisterSingleton<ILogger<UploadManager>>(() =>
                new Logger<UploadManager>(container.GetService<ILoggerFactory>()));

            // Registered as its concrete type with no interface, so consumers must request
            // UploadManager itself.
            container.RegisterSingleton<UploadManager>();

            // The registered type is inferred from the lambda's return type, UploadManagerOptions.
            // UploadApi and HlsUpload use nested initializers without new, so they set properties
            // on objects the options instance already holds; if either were null, this would throw
            // NullReferenceException. Temporary files go to an Uploads folder under the system
            // temp path, with at most 8 parallel upload requests.
            container.RegisterSingleton(() =>
            {
                // Resolved inside the factory, so its registration further down is enough. The
                // upload URL is the configured one with any trailing "/api" removed.
                var config = container.GetService<ISourceManagerConfigurationService>();
                var res = new UploadManagerOptions
                {
                    WorkDir = Path.Combine(Path.GetTempPath(), "Uploads"),
                    MaxParallelUploadRequests = 8,
                    UploadApi =
                    {
                        Url = config.Configuration.AssetUploadUrlNew,
                        AuthTokenGetter = async (msg, cancellation) =>
                        {
                            // Runs on each token request: it awaits a refresh first and then reads
                            // the current token, yielding null if no user or token is present.
                            await container.GetService<IAccessTokenRefresher>().TryRefresh();
                            return container.GetService<IUserContext>().Current?.Tokens?.AccessToken;
                        },
                    },
                    HlsUpload =
                    {
                        MaxLiveUploadPlaylistInterval = TimeSpan.FromMinutes(10),
                        MinLiveUploadVmp4IndexInterval = TimeSpan.FromMinutes(30),
                    },
                };
                return res;
            });

            container.RegisterSingleton<ISourceManagerConfigurationService, SourceManagerConfigurationService>();
            container.RegisterSingleton<IUploadedAssetsCleanupService, UploadedAssetsCleanupService>();

            container.RegisterSingleton<ILiveCaptureService, LiveCaptureService>();

            container.RegisterSingleton<IEncodingStartMonitor, EncodingStartMonitor>();

            container.RegisterSingleton<IMediaSyncProviderFactory, SourceManagerMediaSyncProviderFactory>();
            container.RegisterSingleton<IAssetPanesManager, AssetPanesManager>();
            container.RegisterSingleton<LiveCaptureTaskbarNotifierService>();

            container.RegisterSingleton<ILastSyncStatusProvider, LastSyncStatusProvider>();
        }

        /// <summary>
        /// Reads the lazily loaded source manager configuration and passes the RTMP listener URL
        /// and VidSdk log level to LocalCapture; both can be null when their settings are empty.
        /// </summary>
        private static ILocalCapture CreateLocalCapture(IDependencyInjectionContainer container)
        {
            var configProvider = container.GetService<ISourceManagerConfigurationService>();
            var config = configProvider.Configuration;

            return new LocalCapture(
                container.GetService<ILocalStoragePathBuilderFactory>(),
                config.RtmpListenerUrl, config.VideoSdkLogLevel
            );
        }

        /// <summary>
        /// Call this only after RegisterSourceManagerInfrastructure. It starts the asset updater,
        /// runs the Google.Protobuf assembly check, and then points the media analyzer at the
        /// folder holding the VidSdk tools.
        /// </summary>
        public static void StartSourceManagerServices(this IDependencyInjectionContainer container)
        {
            container.GetService<IAssetUpdaterService>()
                .Start();

            AssemblyValidator.CheckAssemblyValid("Google.Protobuf");
            var ffToolPath = Asset.EncodeClient.VidSdkEncoder.GetVidSdkPath();
            // Only the directory part of the VidSdk path is kept. For a path ending in a folder
            // and a file name, FFToolPath gets the folder.
            container.GetService<IMediaFileAnalyzer>().FFToolPath = Path.GetDirectoryName(ffToolPath);
        }
    }
}
