using System;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
/// Defines a service for creating <see cref="IViewModel"/> instances.
/// </summary>
public abstract class ViewModelFactory : IViewModelFactory
{
    /// <summary>
    /// Stays null until Init is called, and Create depends on it.
    /// </summary>
    private Func<Type, IViewModel> _factoryDelegate;
    /// <inheritdoc />
    public void Init(Func<Type, IViewModel> factoryDelegate)
    {
        _factoryDelegate = factoryDelegate;
    }

    /// <inheritdoc />
    public IViewModel Create(Type vm)
    {
        // Throws if Init has not been called first.
        return _factoryDelegate(vm);
    }
}
