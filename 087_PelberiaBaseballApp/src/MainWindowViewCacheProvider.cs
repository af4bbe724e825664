/*
 * Keeps a list of built views for a routed view host so a view can be handed back instead of
 * rebuilt. GetView finds a stored view by its view model, or for mapped multi-game types by view
 * type, and AddView stores new ones. Setting CurrentView decides whether the view being left stays
 * stored, stays stored without its view model, or is dropped. A change of culture or velocity unit
 * clears every stored view except the current one.
 */
using Pelberia.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.App.DataPanel;
using Pelberia.Baseball.App.Game;
using Pelberia.Baseball.App.MultiGame;
using Pelberia.Baseball.App.Practice;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Core.ViewModels.MultiGame;

namespace Pelberia.Baseball.App;

public sealed class MainWindowViewCacheProvider : ReactiveObject, IRoutedViewHostCacheProvider
{
    /// <summary>
    /// Keyed by view model type, valued by view type: a new MultiGameViewModel instance can reuse
    /// an already built MultiGameView.
    /// </summary>
    private static readonly Dictionary<Type, Type> _viewViewModelMappings = new()
    {
        { typeof(MultiGameViewModel), typeof(MultiGameView) },
        { typeof(MultiPracticeViewModel), typeof(MultiPracticeView) },
        { typeof(MultiGameDataPanelViewModel), typeof(DataPanelView) },
    };

    public MainWindowViewCacheProvider(ILocalizationStateProvider locState)
    {
        // Stored views built under the old culture or unit are removed, so GetView no longer
        // returns them.
        locState.CurrentCultureChanged.Listen(this, Clear);
        locState.CurrentMeasureVelocityChanged.Listen(this, Clear);
    }

    public void Clear()
    {
        IViewFor currentView = CurrentView;

        // The view on screen is kept; when CurrentView is null, every stored view is removed.
        IViewFor[] viewsToRemove = _views.Except(new[] { currentView }).ToArray();

        foreach (IViewFor view in viewsToRemove)
        {
            if (view is PracticeView)
                view.ViewModel = null;

            _views.Remove(view);
        }
    }

    private IViewFor _currentView;
    public IViewFor CurrentView
    {
        get => _currentView;
        set
        {
            // Assigning the same view raises no change notification and prunes nothing.
            if (_currentView == value)
            {
                return;
            }

            IViewFor prevView = _currentView;
            _currentView = value;
            this.RaisePropertyChanged(nameof(CurrentView));

            // Leaving any video or practice view, or going to any video view, keeps the old view.
            // With the setting on, going from MultiGameView to DataPanelView keeps the old view
            // but detaches its view model. Any other switch drops it, and with the setting on also
            // drops every other MultiGameView and DataPanelView except the new view.
            if (prevView != null && !ShouldCacheView(prevView, value))
            {
                if (IsSwitchBetweenReports(prevView, value))
                {
                    prevView.ViewModel = null;
                }
                else
                {
                    _views.Remove(prevView);

                    if (MainNavigationCachesettings.CacheMultigameReportsSwitchViews)
                    {
                        IViewFor[] viewsToRemove = _views
                            .Where(v => v != value && v is MultiGameView or DataPanelView)
                            .ToArray();

                        foreach (IViewFor viewToRemove in viewsToRemove)
                        {
                            _views.Remove(viewToRemove);
                        }
                    }
                }
            }
        }
    }

    private bool IsSwitchBetweenReports(IViewFor view, IViewFor nextView)
    {
        // With the setting off, no switch counts as a report switch, so the previous view is
        // removed.
        if (!MainNavigationCachesettings.CacheMultigameReportsSwitchViews)
        {
            return false;
        }

        // This is true only when one side is a MultiGameView and the other is the data panel's
        // DataPanelView.
        bool between = view is MultiGameView || nextView is MultiGameView;
        bool and = view is DataPanelView || nextView is DataPanelView;
        return between && and;
    }

    private bool ShouldCacheView(IViewFor view, IViewFor nextView)
    {
        // PracticeView is kept only when it is being left, not when it is the target.
        return view is VideoView or MultiAngleVideoView or SideBySideVideoView or PracticeView ||
               nextView is VideoView or MultiAngleVideoView or SideBySideVideoView;
    }

    private readonly ReactiveList<IViewFor> _views = new ReactiveList<IViewFor>();

    public IReadOnlyReactiveList<IViewFor> Views => _views;

    public IViewFor GetView(IRoutableViewModel viewModel)
    {
        if (viewModel is null)
        {
            throw new ArgumentNullException(nameof(viewModel));
        }

        // An exact view model match wins; null comes back when neither lookup matches.
        IViewFor view = _views.FirstOrDefault(v => v.ViewModel == viewModel);

        if (view is null && _viewViewModelMappings.TryGetValue(viewModel.GetType(), out Type vmType))
        {
            view = _views.FirstOrDefault(v => v.GetType() == vmType);
        }

        return view;
    }

    public void AddView(IRoutableViewModel viewModel, IViewFor view)
    {
        if (viewModel is null)
        {
            throw new ArgumentNullException(nameof(viewModel));
        }

        if (view is null)
        {
            throw new ArgumentNullException(nameof(view));
        }

        // There is no duplicate check, so adding the same view twice stores it twice.
        _views.Add(view);
    }
}
