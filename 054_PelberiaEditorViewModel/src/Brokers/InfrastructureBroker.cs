/*
 * Bundles four infrastructure services, resolved on demand from the dependency injection container
 * passed to the constructor. Each getter hands its still-null Lazy backing field by ref to
 * GetServiceOrDefaultLazy, which lets that call fill the field, and returns the service.
 */
using System;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Brokers;

public class InfrastructureBroker
{
    private readonly IDependencyInjectionContainer _container;
    
    #region Services
    
    private Lazy<IEventManager> _eventManager;
    public IEventManager EventManager => _container.GetServiceOrDefaultLazy(ref _eventManager);
    
    private Lazy<IDialogService> _dialogService;
    public IDialogService DialogService => _container.GetServiceOrDefaultLazy(ref _dialogService);
    
    private Lazy<IMvvmManager> _mvvmManager;
    public IMvvmManager MvvmManager => _container.GetServiceOrDefaultLazy(ref _mvvmManager);

    private Lazy<ISchedulerProvider> _schedulerProvider;
    public ISchedulerProvider SchedulerProvider => _container.GetServiceOrDefaultLazy(ref _schedulerProvider);
    
    #endregion

    /// <summary>
    /// Exposes the container itself, so callers can resolve services this broker has no property
    /// for.
    /// </summary>
    public IDependencyInjectionContainer Container => _container;

    public InfrastructureBroker(IDependencyInjectionContainer container)
    {
        _container = container;
    }
}
