/*
 * Resolves the multigame and quick view heat map view models from the Splat resolver, asserting
 * non-null with the null-forgiving operator, so both must be registered.
 */
using Splat;
using TelvaRia.Core.ViewModels.HeatMap;

namespace TelvaRia.Core.ViewModels;

public class MultigameViewModelsFactory : IMultigameViewModelsFactory
{
    private readonly IReadonlyDependencyResolver _dependencyResolver;

    public MultigameViewModelsFactory(IReadonlyDependencyResolver dependencyResolver)
    {
        _dependencyResolver = dependencyResolver;
    }

    public IMGViewModel GetMGViewModel() => _dependencyResolver.GetService<IMGViewModel>()!;
    public IQVViewModel GetQVViewModel() => _dependencyResolver.GetService<IQVViewModel>()!;
}
