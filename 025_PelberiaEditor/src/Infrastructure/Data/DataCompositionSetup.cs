/*
 * Builds the data layer once, on demand: the data aggregator, data provider and authentication. It
 * picks offline-capable or online-only variants depending on whether a local database factory is
 * registered. With local storage it also wires change synchronizers and data fetchers, including a
 * callback that downloads images for synced text overlays, and keeps those fetchers for disposal.
 * Every public property calls Initialize first, so any read triggers the wiring. A forced-offline
 * option subscription and an application-closing subscription share one composite, and closing the
 * application disposes everything built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Disposables;
using ReactiveUI;
using Splat;
using System.Reactive.Linq;
using Duende.IdentityModel.OidcClient.Browser;
using Serilog;
using Pelberia.Client.Controls.TextOverlay;
using Pelberia.Client.Communication;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Security.Authentication;
using Pelberia.Vid.Sdk;
using Pelberia.Vid.Sdk.Model;
using Pelberia.Data;
using Pelberia.Data.Composition;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.TextOverlay;
using Pelberia.Client;
using Pelberia.Data.Composition.Configuration;
using Pelberia.Data.Composition.OfflineSupport;
using Pelberia.Data.Composition.OfflineSupport.Synchronization;
using static Pelberia.Data.Configuration;

namespace Pelberia.Editor.Infrastructure.Data;

public class DataCompositionSetup : IDisposable
{
    private DataAggregator _dataAggregator;
    private IAuthentication _authentication;
    private IDataProvider _dataProvider;
    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// Holds both the change synchronizers and the data fetchers from the offline branch; it stays
    /// empty in the online-only branch.
    /// </summary>
    private readonly List<IDisposable> _dataSyncFetchers = new();

    private IClientFactory _webClientFactory;

    private IDependencyInjectionContainer _diContainer;

    /// <summary>
    /// Set only after all wiring succeeds, so an exception part way through leaves it false and the
    /// next call starts over.
    /// </summary>
    private bool _initialized;

    public DataAggregator DataAggregator
    {
        get
        {
            Initialize();
            return _dataAggregator;
        }
    }

    public IAuthentication Authentication
    {
        get
        {
            Initialize();
            return _authentication;
        }
    }

    public IDataProvider DataProvider
    {
        get
        {
            Initialize();
            return _dataProvider;
        }
    }

    public DataCompositionSetup(IDependencyInjectionContainer diContainer)
    {
        _diContainer = diContainer;
    }

    public void Initialize()
    {
        if (_initialized)
        {
            return;
        }

        _webClientFactory = _diContainer.GetService<IClientFactory>();

        var assetClientFactory = _diContainer.GetService<IEditorExternalAssetClientFactory>();
        var userContext = _diContainer.GetService<IUserContext>();
        var eventManager = _diContainer.GetService<IEventManager>();

        // This optional lookup selects the branch: a null result means there is no local database,
        // and the online-only wiring below is used.
        var localDbFactory = _diContainer.GetServiceOrDefault<ILocalDatabaseFactory>();

        var lastSyncStatusProvider = _diContainer.GetService<ILastSyncStatusProvider>();

        var httpClientFactory = _diContainer.GetService<IClientHttpClientFactory>();
        var oidcClientFactory = _diContainer.GetService<IOidcClientFactory>();
        var modelStateVersioner = _diContainer.GetService<IModelStateVersioner>();
        var dataFetcherFactory = _diContainer.GetService<IDataFetcherFactory>();
        var online = _diContainer.GetService<IOnline>();
        var offline = _diContainer.GetService<IOffline>();
        var dataOperations = _diContainer.GetService<IFlow>();

        // Runs before either branch, so the forced-offline subscription is live before any data
        // object is created.
        SetupOptionsConfiguration(_diContainer);

        if (localDbFactory != null)
        {
            var idFactory = _diContainer.GetService<IdFactory>();
            var idSelector = _diContainer.GetService<IdSelector>();
            
            // The aggregator is created first because the provider below takes it as an argument.
            _dataAggregator = DataAggregator.DataCommandsWithOfflineSupport(userContext, _webClientFactory,
                assetClientFactory, localDbFactory, idFactory, idSelector, modelStateVersioner,
                online, offline, dataOperations);
            
            _dataProvider = Pelberia.Data.Composition.DataProvider.CreateWithOfflineSupport(userContext, _webClientFactory,
                assetClientFactory, localDbFactory, idFactory, idSelector, modelStateVersioner,
                online, offline, _dataAggregator, dataOperations);
            
            // Unlike the online variant, the offline-capable authentication also takes the local
            // database factory.
            _authentication =
                AuthenticationFactory.AuthenticationWithOfflineSupport(_webClientFactory,
                    localDbFactory, httpClientFactory, oidcClientFactory, online);
            
            // Hands back the sync chain factory of the changes synchronizers; SetupDataFetcher below
            // hands back its own chain factory for the data fetchers.
            var syncDataFetchers = DataSynchronizersWiring.SetupChangesSynchronizer(localDbFactory,
                    _webClientFactory, userContext, idFactory, idSelector,
                    new SyncConfiguration
                    {
                        Collections = new DataSyncCollections
                        {
                            Common = CommonFlags.All,
                            Editor = EditorFlags.All,
                            Tagging = TaggingFlags.All
                        },
                        Schedulers = SyncronizationSchedulers.OnlineAvailability | SyncronizationSchedulers.Periodic
                    },
                    online, offline,
                    out var syncChainFactory
                );
            _dataSyncFetchers.AddRange(syncDataFetchers);

            // Names of the option lists whose synced content the data fetchers handle; this array
            // is passed to the fetcher setup below.
            var locConfigFileNames = new[]
            {
                OptionsLists.TextOverlay,
                OptionsLists.Tagging,
                OptionsLists.BackForwardOperations,
                OptionsLists.General,
                OptionsLists.HotKeys,
                OptionsLists.Playback,
                OptionsLists.Slides,
                OptionsLists.Export,
            };
            
            var textOverlayDeserializer = _diContainer.GetService<ITextOverlayDeserializer>();
            var storageLocator = _diContainer.GetService<IStorageLocator>();
            var fileSystemHelper = _diContainer.GetService<IFileSystemHelper>();
            
            // Needs the provider's text-overlay source, so it can only be built after the provider
            // exists.
            var downloader = new TextOverlayImageDownloader(storageLocator, _dataProvider.TextOverlays, fileSystemHelper);
            
            // Unlike the synchronizer configuration above, this configuration also includes the
            // Security and Sport collections.
            var dataFetchers = DataSynchronizersWiring.SetupDataFetcher(
                userContext,
                _dataProvider,
                locConfigFileNames,
                async (json, cancellation) =>
                {
                    // Null or empty JSON is skipped without being deserialized.
                    if (string.IsNullOrEmpty(json))
                    {
                        return;
                    }

                    // Any failure in deserializing or downloading is caught and dropped, so the
                    // callback never throws back into the fetcher.
                    try
                    {
                        var textOverlay = textOverlayDeserializer.Deserialize(json);
                        await downloader.DownloadImages(textOverlay.TextOverlays, cancellation);
                    }
                    catch
                    {
                        // ignored
                    }
                },
                lastSyncStatusProvider,
                new SyncConfiguration()
                {
                    Collections = new DataSyncCollections
                    {
                        Common = CommonFlags.All,
                        Editor = EditorFlags.All,
                        Security = SecurityFlags.All,
                        Tagging = TaggingFlags.All,
                        Sport = SportFlags.All
                    },
                    Schedulers = SyncronizationSchedulers.OnlineAvailability | SyncronizationSchedulers.Periodic
                },
                dataFetcherFactory, online, offline, out syncChainFactory);
            
            _dataSyncFetchers.AddRange(dataFetchers.ToArray());
        }
        else
        {
            // Without local storage no synchronizers or fetchers are set up, so Dispose only has
            // the subscriptions and the web client factory to release.
            _dataAggregator = DataAggregator.DataCommandsOnline(userContext, _webClientFactory,
                assetClientFactory, modelStateVersioner,
                online);
            
            _dataProvider = Pelberia.Data.Composition.DataProvider.CreateOnline(userContext, _webClientFactory, assetClientFactory,
                modelStateVersioner, online, offline, _dataAggregator, dataOperations);
            
            _authentication = AuthenticationFactory.OnlineAuthentication(_webClientFactory, httpClientFactory, oidcClientFactory);
        }

        // The subscription is held in the composite, so disposal also ends it.
        eventManager.SubscribeSync<ApplicationClosingEvent>(OnApplicationClosing).DisposeWith(_disposables);

        _initialized = true;
    }


    public void OnApplicationClosing(EventArgs args)
    {
        Dispose();
    }

    /// <summary>
    /// Leaves _initialized true, so after disposal the properties return the objects already built
    /// instead of rebuilding them. It releases the container reference, both subscriptions, every
    /// sync fetcher and the web client factory; a second call finds the list empty and the factory
    /// null.
    /// </summary>
    public void Dispose()
    {
        _diContainer = null;
        _disposables.Dispose();
        _dataSyncFetchers.ForEach(f => f?.Dispose());
        _dataSyncFetchers.Clear();
        _webClientFactory?.Dispose();
        _webClientFactory = null;
    }
    /// <summary>
    /// Turns the parameterless OnForceOfflineChanged event into a stream of booleans, where each
    /// raise emits the ForceOffline value read at that moment. Nothing is emitted for the value
    /// current at subscription time, only for later changes.
    /// </summary>
    private void SetupOptionsConfiguration(IDependencyInjectionContainer diContainer)
    {
        var optionsProvider = diContainer.GetService<IOptionsProvider>();
        var userOptions = optionsProvider.Current;
        
        SetupForcedOfflineControl(
                Observable.FromEvent<AppUserOptions.UpdateDelegate, bool>(
                    a => () => a(userOptions.GeneralOptions.ForceOffline),
                    h => userOptions.OnForceOfflineChanged += h,
                    h => userOptions.OnForceOfflineChanged -= h
                ))
            .DisposeWith(_disposables);
    }

    /// <summary>
    /// Each value from the stream switches the data layer's forced-offline mode.
    /// </summary>
    private static IDisposable SetupForcedOfflineControl(IObservable<bool> forceOffline)
        => forceOffline.Subscribe(value => ForcedOffline = value);
}
