/*
 * Runs the navigation bar. Three component view models each push a fixed view name into the
 * Navigate stream when they become selected. A settings command and a logout command sit alongside
 * them. A LoggedIn event marks the user as logged in and sets component availability from scope
 * checks. Logout can come from the command or from the access token expiring; it resets app state
 * and every component, then pushes "Login". The subject behind Navigate is created only when
 * Navigate is first read. Until then, every OnNext call is skipped through the null-conditional,
 * so those navigation requests are dropped.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Windows.Input;
using ReactiveUI;
using Serilog;
using TelvaRia.Core.Services.AppState;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Model;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Services;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

public class NavigationBarViewModel : ViewModelBase, INavigationBarViewModel
{
    private readonly IAuthenticationService _authenticationService;
    private readonly IScopeService _scopeService;
    private readonly IAppStateResettingService _appStateResettingService;
    private readonly IAppModalsService _modalsService;

    private bool _isLoggedIn;
    private bool _isSettingsAvailable;
    private ISubject<string>? _navigateSubject;

    public NavigationBarViewModel(
        IAuthenticationService authenticationService,
        IScopeService scopeService,
        IAppStateResettingService appStateResettingService,
        IAppModalsService modalsService)
    {
        _authenticationService = authenticationService;
        _scopeService = scopeService;
        _appStateResettingService = appStateResettingService;
        _modalsService = modalsService;
        MultigameComponent = new AppComponentViewModel();
        AdvancedTaggingComponent = new AppComponentViewModel();
        TestComponent = new AppComponentViewModel();

        // Each component maps to its own view name; selecting that component emits the name
        // through Navigate.
        SubsribeToComponentSelection(MultigameComponent, "Multigame");
        SubsribeToComponentSelection(AdvancedTaggingComponent, "AdvancedTaggingMain");
        SubsribeToComponentSelection(TestComponent, "Test");

        SettingsCommand = ReactiveCommand.Create(OpenSettings);
        LogoutCommand = ReactiveCommand.CreateFromTask(LogOut);

        // The settings entry is offered only when running on macOS.
        IsSettingsAvailable = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

        authenticationService
            .LoggedIn
            .SafeSubscribe(_ => OnLoggedIn())
            .DisposeWith(this);

        // The token-expiry event is turned into an observable and moved onto the UI thread. This
        // way the logout's property changes and navigation happen on the UI thread.
        Observable.FromEventPattern(
                h => authenticationService.AccessTokenExpired += h,
                h => authenticationService.AccessTokenExpired -= h)
            .ObserveOnUI()
            .SafeSubscribeAsync(_ => LogOut())
            .DisposeWith(this);
    }

    public ICommand SettingsCommand { get; }

    public ICommand LogoutCommand { get; }

    public bool IsLoggedIn
    {
        get => _isLoggedIn;
        private set => this.RaiseAndSetIfChanged(ref _isLoggedIn, value);
    }

    public bool IsSettingsAvailable
    {
        get => _isSettingsAvailable;
        private set => this.RaiseAndSetIfChanged(ref _isSettingsAvailable, value);
    }

    public AppComponentViewModel MultigameComponent { get; }

    public AppComponentViewModel AdvancedTaggingComponent { get; }

    public AppComponentViewModel TestComponent { get; }

    /// <summary>
    /// The subject is created lazily on first read and delivers values on the main-thread
    /// scheduler.
    /// </summary>
    public IObservable<string> Navigate => _navigateSubject ??= new ScheduledSubject<string>(RxApp.MainThreadScheduler);

    private void OpenSettings()
    {
        _modalsService.OpenAppSettings();
    }

    private async Task LogOut()
    {
        // If the service logout throws, the error is logged and the method returns. IsLoggedIn
        // then stays true, nothing is reset and no navigation to Login happens.
        try
        {
            await _authenticationService.Logout();
        }
        catch (Exception e)
        {
            Log.Error(e, "An error occurred during log out.");
            return;
        }

        // Local state and all three components are reset before "Login" is emitted, so the login
        // view is reached with cleared state.
        IsLoggedIn = false;
        _appStateResettingService.Reset();
        MultigameComponent.Reset();
        AdvancedTaggingComponent.Reset();
        TestComponent.Reset();
        _navigateSubject?.OnNext("Login");
    }

    private void SubsribeToComponentSelection(AppComponentViewModel component, string viewName)
    {
        // Only transitions to selected produce navigation; deselecting a component emits nothing.
        component.WhenAnyValue(c => c.IsSelected)
            .Where(isSelected => isSelected)
            .SafeSubscribe(_ => _navigateSubject?.OnNext(viewName))
            .DisposeWith(this);
    }

    private void OnLoggedIn()
    {
        // Only two components get availability from the scope service. TestComponent's
        // availability is never set here.
        IsLoggedIn = true;
        // Each component is available by the user's access scope.
        MultigameComponent.IsAvailable = _scopeService.HasMGSCAccess();
        AdvancedTaggingComponent.IsAvailable = _scopeService.HasPCLAAccess();
    }
}
