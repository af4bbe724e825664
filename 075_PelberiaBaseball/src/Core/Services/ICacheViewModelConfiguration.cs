using ReactiveUI;
using Pelberia.Baseball.Core.ViewModels;

namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// ReactiveUI caches RoutableViewModels that are routed via RoutingState.Navigate.
/// The purpose is to retain the route stack history in TopLevelViews 
/// as well as enable CanSwitchOut logic.
/// 
/// The problem with this caching logic is that it will inadvertently cache ANY 
/// routable view model that uses RoutingState.Navigate. Parameterless or singleton 
/// routable ViewModels can break the InvalidateViewModelCaches method.
/// 
/// SO -
/// Implementing this configuration class will determine which routable view models 
/// will and will not have caching inihibited.
/// </summary>
public interface ICacheViewModelConfiguration {
   /// <summary>
   /// Returns the root view model of type T for the given router.
   /// </summary>
   T GetViewModel<T>(RoutingState router) where T : IRootViewModel;
   /// <summary>
   /// Either view model may be null, for example when nothing was shown before the navigation.
   /// Cached view models between these two are dropped here.
   /// </summary>
   void InvalidateViewModelCaches(RoutingState router, IRoutableViewModel? previousViewModel, 
      IRoutableViewModel? nextViewModel);
}
