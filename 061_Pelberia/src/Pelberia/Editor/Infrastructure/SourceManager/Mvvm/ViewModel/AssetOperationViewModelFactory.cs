using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

/// <summary>
/// The live capture service is taken when an operation is made, not with the factory: the service
/// reaches the asset view models, which make their operations here.
/// </summary>
public class AssetOperationViewModelFactory(IDependencyInjectionContainer container) : IAssetOperationViewModelFactory
{
    public AssetOperationViewModel Create(MediaSyncJob job, AssetViewModel assetModel) => new(job, assetModel, container.GetService<ILiveCaptureService>());
}
