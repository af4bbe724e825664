using ReactiveUI;

namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// When a routed view is instantiated, a request is made through this interface 
/// to determine whether a new instance should be cached by ReactiveUI.
/// If this is NOT done, the view will break badly and silently, 
/// because the ViewModel instance will be shared with all faceted views.
/// </summary>
public interface ICacheViewConfiguration {
   /// <summary>
   /// Receives the view being created and the one that follows it; returning true lets ReactiveUI
   /// cache the view.
   /// </summary>
   bool ShouldCacheView(IViewFor view, IViewFor nextView);
}
