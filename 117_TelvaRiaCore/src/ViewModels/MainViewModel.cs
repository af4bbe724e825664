/*
 * Builds the application shell and drives screen routing through a ReactiveUI RoutingState. The
 * constructor creates the fixed child view models and subscribes to login events, navigation-bar
 * clicks and navigation-state requests, and each of these pushes or pops routed view models.
 * Navigations made with notify set publish the view's name to the application state's CurrentView,
 * and that value flows back into the CurrentView property. Saving and loading of report state go
 * through the modals service, and a load pushes filters and tags back into the child view models
 * under a progress scope. A launch context is applied only after login and once tag report sets
 * exist. Every child and subscription is tied to this view model's lifetime through DisposeWith.
 */
using Avalonia.Threading;
using DynamicData;
using LightInject;
using ReactiveUI;
using Splat;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.Video;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.Telemetry;
using TelvaRia.Core.Utilities;
using Pelberia.Client.Telemetry;
using Pelberia.Common;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Footer;
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Core.ViewModels.Modals;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels.ReportGrid.Tags;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.ToolsAndFilters;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.ViewModels
{
    /// <summary>
    /// Router holds the navigation stack of routed screens, while the other child view models are
    /// created once in the constructor and never replaced, since their properties are get-only.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private readonly IRoutableViewModelsFactory _routableViewModelsFactory;
        private readonly IGlobalProgressStateProvider _globalProgressStateProvider;
        private readonly ITagReportsStateProvider _tagReportsStateProvider;
        private readonly IAppModalsService _modalsService;
        /// <summary>
        /// Set only from the appstate.CurrentView subscription, so navigation updates it indirectly
        /// by sending a name to the application state.
        /// </summary>
        private string? _currentView;
        /// <summary>
        /// Recomputed on every router stack change in OnNavigationChanged.
        /// </summary>
        private bool _isFullScreenContent;
        private bool _isLoggedIn;
        private readonly IApplicationStateProvider _appstate;
        private readonly IScopeService _scopeService;

        public MainViewModel(IRoutableViewModelsFactory routableViewModelsFactory,
            IFiltersViewModelFactory filtersViewModelFactory,
            IApplicationStateProvider appstate,
            IAuthenticationService authenticationService,
            IAppNavigationStateProvider navigationStateProvider,
            IGlobalProgressStateProvider globalProgressStateProvider,
            IGlobalProgressStateHolder globalProgressStateHolder,
            ITagReportsStateProvider tagReportsStateProvider,
            IVideoEditorLauncher videoEditorLauncher,
            ITaggingViewModelFactory taggingViewModelFactory,
            IAppModalsService modalsService,
            IAutoUpdateService autoUpdate,
            IContextLaunchServiceFactory contextLaunchServiceFactory,
            IScopeService scopeService)
        {
            // Created before anything else because the initial Navigate call and the
            // NavigationChanged subscription below both use it.
            Router = new RoutingState();

            _routableViewModelsFactory = routableViewModelsFactory;
            _appstate = appstate;
            _globalProgressStateProvider = globalProgressStateProvider;
            _tagReportsStateProvider = tagReportsStateProvider;
            _modalsService = modalsService;
            _scopeService = scopeService;
            
            NavigationBarViewModel = taggingViewModelFactory.GetNavigationBarViewModel();
            NavigationBarViewModel.DisposeWith(this);

            FooterViewModel = taggingViewModelFactory.GetFooterViewModel();
            FooterViewModel.DisposeWith(this);
            
            // Both modules are created once here and reused: GetRoutableViewModel(Type) returns
            // these same instances instead of asking the factory again, so their state survives
            // navigating away and back.
            AdvancedTaggingMainViewModel = GetRoutableViewModel<IAdvancedTaggingMainViewModel>();
            AdvancedTaggingMainViewModel.DisposeWith(this);

            MultigameMainViewModel = GetRoutableViewModel<MultigameViewModel>();
            MultigameMainViewModel.DisposeWith(this);
            
            ToolsAndFiltersViewModel = filtersViewModelFactory.GetToolsAndFiltersViewModel();
            ToolsAndFiltersViewModel.DisposeWith(this);

            // A save request snapshots the current filters and tags into a save modal, and a load
            // request restores a state chosen in a load modal.
            ToolsAndFiltersViewModel.SaveRequested.SafeSubscribeAsync(_ => OpenSaveReportsStateView())
                .DisposeWith(this);
            ToolsAndFiltersViewModel.LoadRequested.SafeSubscribeAsync(_ => OpenLoadReportsStateView())
                .DisposeWith(this);

            ModalsLayer = taggingViewModelFactory.GetModalsLayerViewModel();
            ModalsLayer.DisposeWith(this);

            // Setting IsLoggedIn matters to the launch-context pipeline below, which reads it to
            // decide whether to wait for login; the target screen then depends on scope access.
            authenticationService.LoggedIn
                .Subscribe(u =>
                {
                    IsLoggedIn = true;

                    if (_scopeService.HasLegacyPCLAAccess())
                    {
                        Navigate<AdvancedTaggingMainViewModel>();
                    }
                    else
                    {
                        Navigate<LandingViewModel>();
                    }
                })
                .DisposeWith(this);
            
            appstate.CurrentView.Listen(this, v => CurrentView = v)
                .DisposeWith(this);
            
            // The navigation bar sends a view name; NavigateComponent first unwinds any nested
            // screens, then navigates.
            NavigationBarViewModel.Navigate.SafeSubscribe(viewName => NavigateComponent(viewName, notify: true))
                .DisposeWith(this);

            // A leaderboard request is combined with the latest composite filter, and requests are
            // handled one at a time; the guard lets navigation happen only while the advanced
            // tagging module is the current screen, otherwise the request is dropped.
            navigationStateProvider.GoToLeaderboard
                .WithLatestFrom(tagReportsStateProvider.CompositeFilter, this)
                .SubscribeSequentialAsync(parameter => NavigateAsync(parameter,
                    viewModelType: typeof(LeaderboardsViewModel),
                    canNavigateFunc: currentVmType => currentVmType == typeof(AdvancedTaggingMainViewModel)))
                .DisposeWith(this);

            // Only a sent request opens the editor: the message's initial empty value is skipped,
            // or the editor's options modal would open at start.
            navigationStateProvider.GoToVideoEditor.AsObservable(this, false)
                .SafeSubscribeAsync(videoEditorLauncher.LaunchEditor)
                .DisposeWith(this);

            // The latest composite filter and the tag filter state are packed into a
            // TagContextPayload, which is handed to the query builder after navigation.
            navigationStateProvider.GoToTagQueryBuilder.WithLatestFrom(
                tagReportsStateProvider.CompositeFilter, this, (tagFilterState, compositeFilter) =>
                    new TagContextPayload(compositeFilter, tagFilterState))
                .SafeSubscribeAsync((parameter) =>  OnGoToTagQueryBuilder(parameter))
                .DisposeWith(this);
            
            // A back request pops one screen and publishes the name of the screen that is then on
            // top.
            navigationStateProvider.GoBack.Listen(this, _ => NavigateBack(notify: true))
                .DisposeWith(this);

            // init
            Navigate<LoginViewModel>();

            // Each stack change refreshes the full-screen flag and passes removed view models to
            // DisposeIfAllowed.
            Router.NavigationChanged.SafeSubscribe(OnNavigationChanged)
                .DisposeWith(this);

            // Global progress is mirrored into the base view model's busy state: MakeBusy starts
            // it with a message and ChangeBusyContent updates it.
            globalProgressStateHolder.SetupBusyFlagSyncSubscription(appstate,
                (message, _) => MakeBusy(message),
                ChangeBusyContent)
                .DisposeWith(this);
            
            // Observable.Return emits once, so whether the command can run is fixed at
            // construction from SupportAutoUpdate; the check runs in the foreground.
            CheckForUpdatesCommand = ReactiveCommand.Create(() => autoUpdate.CheckForUpdates(onBackground: false), Observable.Return(autoUpdate.SupportAutoUpdate));

            var contextLaunchService = contextLaunchServiceFactory.GetService(NavigationBarViewModel, ToolsAndFiltersViewModel, AdvancedTaggingMainViewModel);

            // A non-null context first waits for the first login if none has happened yet, then
            // waits until the tag reports have a non-empty report set, then opens on the UI
            // thread. Switch drops a pending wait when a newer context arrives: a context sent
            // before login is replaced by one sent a moment later, and only the later one opens.
            _appstate.LaunchContext.AsObservable(true)
                .Where(lc => lc is not null)
                .Select(lc =>
                    IsLoggedIn
                        ? Observable.Return(lc)
                        : authenticationService.LoggedIn.Take(1).Select(_ => lc))
                .Switch()
                .Select(lc =>
                    Pelberia.Helpers.Any(AdvancedTaggingMainViewModel.TagReports.ReportsSets)
                        ? Observable.Return(lc)
                        : AdvancedTaggingMainViewModel.TagReports.WhenAnyValue(vm => vm.ReportsSets).Where(s => Pelberia.Helpers.Any(s)).Take(1).Select(_ => lc))
                .Switch()
                .ObserveOnUI()
                .SubscribeDispatched(context => contextLaunchService.OpenModuleAndSetContext(context))
                .DisposeWith(this);
        }

        /// <summary>
        /// Filled by property injection after construction, so it is null inside the constructor;
        /// LoadReportsState passes it to SafeOperationScope.
        /// </summary>
        [Inject]
        public IMessageBoxService MessageBoxService { get; set; } = null!;

        public RoutingState Router { get; }

        public INavigationBarViewModel NavigationBarViewModel { get; }

        public MultigameViewModel MultigameMainViewModel { get; }

        public IAdvancedTaggingMainViewModel AdvancedTaggingMainViewModel { get; }

        public IToolsAndFiltersViewModel ToolsAndFiltersViewModel { get; }

        public IFooterViewModel FooterViewModel { get; }

        public ModalsLayerViewModel ModalsLayer { get; }

        public string? CurrentView
        {
            get => _currentView;
            set => this.RaiseAndSetIfChanged(ref _currentView, value);
        }

        public bool IsFullScreenContent
        {
            get => _isFullScreenContent;
            private set => this.RaiseAndSetIfChanged(ref _isFullScreenContent, value);
        }

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            private set => this.RaiseAndSetIfChanged(ref _isLoggedIn, value);
        }

        public ReactiveCommand<Unit, Unit> CheckForUpdatesCommand { get; }

        /// <summary>
        /// Always notifies, and the cast assumes the resolved view model really is of type
        /// TViewModel.
        /// </summary>
        private TViewModel Navigate<TViewModel>()
            where TViewModel : IRoutableViewModel
        {
            return (TViewModel)Navigate(typeof(TViewModel), notify: true);
        }

        /// <summary>
        /// A view model that GetCachedViewModel finds for this type is reused; otherwise one comes
        /// from GetRoutableViewModel, which returns the two module instances or a new one from the
        /// factory.
        /// </summary>
        private IRoutableViewModel Navigate(Type viewModelType, bool notify = true)
        {
            var viewModel = Router.GetCachedViewModel(viewModelType)
                            ?? GetRoutableViewModel(viewModelType);
            Router.Navigate.Execute(viewModel);

            if (notify)
            {
                _appstate.CurrentView.Send(ApplicationViews.NameOf(viewModelType));
            }

            return viewModel;
        }

        /// <summary>
        /// Unlike Navigate, this skips the router cache and awaits the navigation. The optional
        /// guard inspects the current screen's type first; for example, a leaderboard request while
        /// MultigameViewModel is current returns without navigating. The parameter is delivered
        /// only if the target implements INavigationTargetAsync of that parameter type.
        /// </summary>
        private async Task NavigateAsync<TParam>(TParam parameter, Type viewModelType, bool notify = true, Func<Type,bool>? canNavigateFunc = null)
        {
            if (canNavigateFunc is not null)
            {
                var currentViewType = (await Router.CurrentViewModel.FirstAsync()).GetType();
                var canNavigate = canNavigateFunc.Invoke(currentViewType);

                if (!canNavigate)
                {
                    return;
                }
            }
            
            var viewModel = GetRoutableViewModel(viewModelType);
            await Router.Navigate.Execute(viewModel);

            if (notify)
            {
                _appstate.CurrentView.Send(ApplicationViews.NameOf(viewModelType));
            }

            if (viewModel is INavigationTargetAsync<TParam> targetAsync)
            {
                await targetAsync.OnNavigatedTo(parameter);
            }
        }

        /// <summary>
        /// First throws if no available view has this name, so names sent by the navigation bar
        /// must match ApplicationViews.NameOf exactly.
        /// </summary>
        private void NavigateComponent(string name, bool notify = true)
        {
            CollapseComponentNavigation();

            this.Navigate(ApplicationViews.AvailableViews.First(v => ApplicationViews.NameOf(v) == name), notify);
        }

        /// <summary>
        /// Pops screens until the top of the stack is one of ApplicationViews.AvailableViews; a
        /// top-level view on top means nothing is popped. This needs at least one available view on
        /// the stack, because Last throws on an empty stack.
        /// </summary>
        private void CollapseComponentNavigation()
        {
            while (!ApplicationViews.AvailableViews.Contains(Router.NavigationStack.Last().GetType()))
            {
                Router.NavigateBack.Execute();
            }
        }

        /// <summary>
        /// The name is read after the pop, so it describes the screen now on top, not the one that
        /// was removed.
        /// </summary>
        private void NavigateBack(bool notify = true)
        {
            Router.NavigateBack.Execute();

            if (notify)
            {
                var currentVm = Router.NavigationStack.Last().GetType();
                _appstate.CurrentView.Send(ApplicationViews.NameOf(currentVm));
            }
        }

        /// <summary>
        /// Only Remove changes are collected for disposal; pushes and other change reasons only
        /// affect the full-screen flag.
        /// </summary>
        private void OnNavigationChanged(IChangeSet<IRoutableViewModel> changes)
        {
            IsFullScreenContent = Router.GetCurrentViewModel() is IFullScreenRoutableViewModel;
            changes.Where(change => change.Reason is ListChangeReason.Remove).Select(change => change.Item.Current).ToList().DisposeIfAllowed();
        }

        /// <summary>
        /// Navigation is synchronous; only payload delivery is awaited. A cancelled delivery is
        /// swallowed so the screen stays open, while other exceptions reach the subscriber.
        /// </summary>
        private async Task OnGoToTagQueryBuilder(TagContextPayload tagContextPayload)
        {
            TagQueryBuilderViewModel tagQueryBuilder = Navigate<TagQueryBuilderViewModel>();
            try
            {
                await tagQueryBuilder.OnNavigatedTo(tagContextPayload);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// FiltersState must exist before SaveFilters fills it; tags are added next, and then the
        /// assembled state goes to the save modal.
        /// </summary>
        protected virtual async Task OpenSaveReportsStateView()
        {
            var appState = new ApplicationState
            {
                FiltersState = new DataFiltersSelectionState()
            };
            ToolsAndFiltersViewModel.SaveFilters(appState.FiltersState);
            AdvancedTaggingMainViewModel.TagReports.SaveTags(appState);

            await _modalsService.OpenSaveState(appState);
        }

        /// <summary>
        /// A null result from the load modal ends the method without changing any state.
        /// </summary>
        protected virtual async Task OpenLoadReportsStateView()
        {
            var appState = await _modalsService.OpenLoadState();
            if (appState is null)
            {
                return;
            }          

           await LoadReportsState(appState);    
        }

        /// <summary>
        /// AppStateLoadInProgress is true for the whole load and is reset on both the success and
        /// failure paths, the catch rethrowing afterwards. Filters load before tags, and errors
        /// from both steps are collected by the operation scope and handled together by
        /// HandleErrorsIfAny.
        /// </summary>
        private async Task LoadReportsState(ApplicationState appState)
        {
            using (_globalProgressStateProvider.IsRestoringReports.SetProgress("Loading..."))
            {
                try
                {
                    _tagReportsStateProvider.AppStateLoadInProgress.Send(true);

                    using (var operationScope = new SafeOperationScope(this.MessageBoxService))
                    {
                        await operationScope.Invoke(() => ToolsAndFiltersViewModel.LoadFilters(appState.FiltersState));
                        var loadTagsResult = await operationScope.Invoke(() => AdvancedTaggingMainViewModel.TagReports.LoadTags(appState.TagsState.ToList()));
                        await operationScope.HandleErrorsIfAny();
                    }
                    
                    // The flag is cleared before the composite filter is published, so subscribers
                    // reacting to the new filter see the load as finished; the telemetry call runs
                    // on the thread pool.
                    _tagReportsStateProvider.AppStateLoadInProgress.Send(false);
                    _tagReportsStateProvider.CompositeFilter.Send(ToolsAndFiltersViewModel.CompositeFilter);
                    await Task.Run(() => OpenTelemetryClient.Instance.Meter.TrackPclaLoadSavedReport());

                }
                catch
                {
                    _tagReportsStateProvider.AppStateLoadInProgress.Send(false);
                    throw;
                }
            }
        }

        /// <summary>
        /// Always asks the factory, unlike the Type overload, which can return the existing module
        /// instances.
        /// </summary>
        private TViewModel GetRoutableViewModel<TViewModel>()
            where TViewModel : IRoutableViewModel
        {
            return _routableViewModelsFactory.GetViewModel<TViewModel>();
        }

        /// <summary>
        /// Types are compared exactly, so only these two concrete types get the shared instances.
        /// The null-conditional checks let this run before both properties are assigned.
        /// </summary>
        private IRoutableViewModel GetRoutableViewModel(Type viewModelType)
        {
            if (AdvancedTaggingMainViewModel?.GetType() == viewModelType)
            {
                return AdvancedTaggingMainViewModel;
            }

            if (MultigameMainViewModel?.GetType() == viewModelType)
            {
                return MultigameMainViewModel;
            }

            return _routableViewModelsFactory.GetViewModel(viewModelType);
        }
    }
}
