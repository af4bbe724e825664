/*
 * Decides which routed view models stay on the ReactiveUI navigation stack after navigation moves
 * on. GetViewModel reuses an instance that is already on the stack, and otherwise resolves one
 * from the Splat locator. InvalidateViewModelCaches asks ShouldCacheViewModel about the outgoing
 * view model, and if it is not to be kept, disposes it and removes it from the stack. A static
 * flag turns keeping between multi-game and data-panel views on or off for all instances.
 */
namespace Pelberia.Baseball.Core.Services;
using System;
using ReactiveUI;
using Splat;
using ViewModels;
using Games = Pelberia.Baseball.Core.ViewModels.Games;
using Practice = Pelberia.Baseball.Core.ViewModels.Practice;
using MultiGame = Pelberia.Baseball.Core.ViewModels.MultiGame;
using DataPanel = Pelberia.Baseball.Core.ViewModels.DataPanel;

public static class MainNavigationCachesettings
{
  public static bool CacheMultigameReportsSwitchViews { get; set; } = true;
  public static bool CacheMultigameReportsSwitchViewModels { get; set; } = false;
}

/// <summary>
///   Caches top level navigation viewmodel instances.
///   The origination of this viewmodel is from the implementation.
/// </summary>
public sealed class CacheViewModelConfiguration : ICacheViewModelConfiguration
{
  public T GetViewModel<T>(ReactiveUI.RoutingState router) where T : IRootViewModel
  {
    // Reusing an instance from the stack keeps its state when returning to a top-level view. A
    // type that the locator cannot resolve throws NotSupportedException.
    var vm = router.FindViewModelInStack<T>();
    if (vm is null)
    {
      vm = Splat.Locator.Current.GetService<T>();
      if (vm is null)
      {
        throw new NotSupportedException($"Type '{typeof(T)}' is not supported.");
      }
    }

    return vm;
  }
  
  public void InvalidateViewModelCaches(ReactiveUI.RoutingState router, ReactiveUI.IRoutableViewModel? previousViewModel, ReactiveUI.IRoutableViewModel? nextViewModel)
  {
    var shouldCacheViewModel = false;
    if (previousViewModel is not null)
    {
      shouldCacheViewModel = ShouldCacheViewModel(previousViewModel, nextViewModel);
    }

    // Only remove the previous ViewModel from the cache if it is no longer
    // on the navigation path
    if (previousViewModel is not null && !shouldCacheViewModel)
    {
      (previousViewModel as IDisposable)?.Dispose();
      // The view model is disposed before it is removed, so it is already torn down when it leaves
      // the stack.
      router.NavigationStack.Remove(previousViewModel);
    }
  }

  public bool ShouldCacheViewModel(ReactiveUI.IRoutableViewModel viewModel, ReactiveUI.IRoutableViewModel? nextViewModel)
  {
    // Video, multi-angle and side-by-side video view models are kept whether they are being left
    // or entered. Practice view models are kept only when they are being left.
    if (viewModel is Games.VideoViewModel ||
      nextViewModel is Games.VideoViewModel ||
      viewModel is Games.IMultiAngleVideoViewModel ||
      nextViewModel is Games.IMultiAngleVideoViewModel ||
      viewModel is Games.SideBySideVideoViewModel ||
      nextViewModel is Games.SideBySideVideoViewModel ||
      viewModel is Practice.IPracticeViewModel)
    {
      return true;
    }

    // This flag is false by default, so moving between multi-game and data-panel views removes the
    // view being left unless the flag is set.
    if (MainNavigationCachesettings.CacheMultigameReportsSwitchViewModels)
    {
      if (viewModel is MultiGame.MultiGameViewModel && nextViewModel is DataPanel.DataPanelViewModel)
      {
        return true;
      }

      if (viewModel is DataPanel.DataPanelViewModel && nextViewModel is MultiGame.MultiGameViewModel)
      {
        return true;
      }

      if (viewModel is MultiGame.IMultiGameViewModel && nextViewModel is DataPanel.DataPanelViewModel)
      {
        return true;
      }

      if (viewModel is DataPanel.DataPanelViewModel && nextViewModel is MultiGame.IMultiGameViewModel)
      {
        return true;
      }
    }

    return false;
  }
}
