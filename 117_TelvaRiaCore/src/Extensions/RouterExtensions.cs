/*
 * Helps navigation code reuse view models and tells which app component the current view belongs
 * to. Cache lookups read the CacheableViewModelAttribute on a view model type and search the
 * router's navigation stack, while disposal reads the same attribute's AllowDispose flag. View
 * names map to an AppComponent, and the active-component checks read the current view from the
 * application state provider either once or as an observable stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TelvaRia.Core.StateProviders;
using ReactiveUI;
using TelvaRia.Core.ViewModels;
using Pelberia.Common;
using TelvaRia.Model;
using TelvaRia.Model.Extensions;


namespace TelvaRia.Core.Extensions;

public static class RouterExtensions
{
    public static TViewModel GetCachedViewModel<TViewModel>(this RoutingState router)
        where TViewModel : ViewModelBase => (TViewModel)GetCachedViewModel(router, typeof(TViewModel));

    public static IRoutableViewModel GetCachedViewModel(this RoutingState router, Type viewModelType)
    {
        var cacheAttribute = viewModelType.GetCustomAttribute<CacheableViewModelAttribute>();
            
        // Types without the attribute, or with IsCached false, are never looked up, so callers get
        // null and must create a new instance.
        if (!(cacheAttribute?.IsCached ?? false))
            return null;

        // Matches the exact runtime type, so subclasses are not returned, and the first match in
        // the stack wins.
        return router.NavigationStack.FirstOrDefault(vm => vm.GetType() == viewModelType);
    }

    /// <summary>
    /// Uses the same cache lookup, so an uncached type gives null.
    /// </summary>
    public static TViewModel GetViewModel<TViewModel>(this RoutingState router) where TViewModel : IRoutableViewModel => 
        (TViewModel)GetCachedViewModel(router, typeof(TViewModel));

    public static void DisposeIfAllowed(this IReadOnlyCollection<IRoutableViewModel> viewModels)
    {
            
        foreach (var disposable in viewModels.OfType<IDisposable>())
        {
            var cacheAttribute = disposable.GetType().GetCustomAttribute<CacheableViewModelAttribute>();
            // View models lacking the attribute are left undisposed.
            if (cacheAttribute?.AllowDispose ?? false)
            {
                disposable.Dispose();
            }
        }
    }

    public static AppComponent GetCurrentComponent(this string currentViewName)
    {
        switch (currentViewName)
        {
            case "Multigame":
                return AppComponent.Multigame;
                
            case "AdvancedTaggingMain":
            case "Leaderboards":
            case "TagQueryBuilder":
                return AppComponent.AdvancedTagging;
                
            // Any other name, including null, is treated as the Pcla component.
            default:
                return AppComponent.Pcla;
        }
    }

    public static bool IsPclaActive(this IApplicationStateProvider appState)
        => GetCurrentComponent(appState.CurrentView.GetCurrentOrDefault()).IsAnyFlagSet(AppComponent.Pcla);

    public static IObservable<bool> IsPclaActiveObservable(this IApplicationStateProvider appState)
        => appState.IsComponentActiveObservable(AppComponent.Pcla);

    public static bool IsMultigameActive(this IApplicationStateProvider appState)
        => GetCurrentComponent(appState.CurrentView.GetCurrentOrDefault()).IsAnyFlagSet(AppComponent.Multigame);

    public static IObservable<bool> IsMultigameActiveObservable(this IApplicationStateProvider appState) 
        => appState.IsComponentActiveObservable(AppComponent.Multigame);
        
    private static IObservable<bool> IsComponentActiveObservable(this IApplicationStateProvider appState, AppComponent component)
        => appState.CurrentView
            .AsObservable()
            .Select(cv => GetCurrentComponent(cv).IsAnyFlagSet(component));
}
