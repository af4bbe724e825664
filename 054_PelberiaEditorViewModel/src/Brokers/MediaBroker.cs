/*
 * Gathers six media-related services behind one object, resolved on demand from the dependency
 * injection container. No field but the container is set in the constructor. Each property passes
 * its Lazy field by ref to GetServiceOrDefaultLazy, so that call may assign it on first read, and
 * later reads go through the same field. Unlike InfrastructureBroker, this broker does not expose
 * the container itself.
 */
using System;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Brokers;

public class MediaBroker
{
    /// <summary>
    /// The only source for every service below; it is set once in the constructor.
    /// </summary>
    private readonly IDependencyInjectionContainer _container;
    
    #region Services
    
    private Lazy<ISyncJobsRegistry> _syncJobsRegistry;
    public ISyncJobsRegistry SyncJobsRegistry => _container.GetServiceOrDefaultLazy(ref _syncJobsRegistry);
    
    private Lazy<IHyperManagerService> _hyperManagerService;
    public IHyperManagerService HyperManagerService => _container.GetServiceOrDefaultLazy(ref _hyperManagerService);
    
    private Lazy<IMediaAssetInfoService> _mediaAssetInfoService;
    public IMediaAssetInfoService MediaAssetInfoService => _container.GetServiceOrDefaultLazy(ref _mediaAssetInfoService);
    
    private Lazy<ILiveCaptureService> _liveCaptureService;
    public ILiveCaptureService LiveCaptureService => _container.GetServiceOrDefaultLazy(ref _liveCaptureService);

    private Lazy<IMediaPlayerStateProvider> _mediaPlayerStateProvider;
    public IMediaPlayerStateProvider MediaPlayerStateProvider => _container.GetServiceOrDefaultLazy(ref _mediaPlayerStateProvider);
    
    private Lazy<IAssetManager> _assetManager;
    public IAssetManager AssetManager => _container.GetServiceOrDefaultLazy(ref _assetManager);
    
    #endregion

    
    public MediaBroker(IDependencyInjectionContainer container)
    {
        _container = container;
    }
}
