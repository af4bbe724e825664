/*
 * Resolves routable view models from a Splat dependency resolver by generic type or by runtime
 * Type.
 */
using System;
using ReactiveUI;
using Splat;

namespace TelvaRia.Core.ViewModels;

public class RoutableViewModelsFactory : IRoutableViewModelsFactory
{
    private readonly IReadonlyDependencyResolver _dependencyResolver;

    public RoutableViewModelsFactory(IReadonlyDependencyResolver dependencyResolver)
    {
        _dependencyResolver = dependencyResolver;
    }

    public TViewModel GetViewModel<TViewModel>() where TViewModel : IRoutableViewModel
    {
        // The result is marked non-null with the null-forgiving operator, with no check on what
        // the resolver returns.
        return _dependencyResolver.GetService<TViewModel>()!;
    }

    public IRoutableViewModel GetViewModel(Type viewModelType)
    {
        // Types that cannot be assigned to IRoutableViewModel throw before the resolver is asked.
        // If the resolver returns null for an accepted type, the cast yields null.
        if (!typeof(IRoutableViewModel).IsAssignableFrom(viewModelType))
        {
            throw new InvalidOperationException("Only IRoutableViewModel objects can be created.");
        }

        return (IRoutableViewModel)_dependencyResolver.GetService(viewModelType);
    }
}
