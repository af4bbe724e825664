/*
 * View model for the login screen. It holds the remember-me flag and culture choice, runs the
 * login through the application controller, and reports progress or failure through LoginError and
 * MessageType. The login command can run only while the controller state says login is enabled.
 * During login a callback checks user scopes and, for offline external customers with a reachable
 * server, asks whether to switch to the cloud. After success it sets the velocity unit. Navigating
 * to this view clears old messages and may start an automatic login.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Security;
using Pelberia.Common;
using Pelberia.Common.Security;
using Pelberia.Common.Services;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels;

public sealed partial class LoginViewModel : RoutableViewModelBase, ILoginViewModel
{
    private readonly IAppWindowService _windowService;
    private readonly IApplicationController _appController;
    private readonly IConfigurationProvider _configuration;
    private readonly IDataService _dataService;
    private readonly ILocalizationService _localizationService;
    private readonly ILocalizationStateProvider _localizationState;
    private readonly INotificationService _notifications;

    private readonly ReactiveCommand<Unit> _loginCommand;
    
    private bool _rememberMe;
    
    private bool _isLoggedIn;

    private string _username;

    private string _password;

    private string _loginError;

    /// <summary>
    /// The source generator supplies change notification. It is set together with LoginError so the
    /// view can style the text by kind.
    /// </summary>
    [Reactive] public partial LoginErrorMessageType MessageType { get; private set; }

    /// <summary>
    /// These culture names are also matched by SelectedCulture against the default thread culture,
    /// and by the switch in EnsureVelocityUnit; a name added here without a case there falls back
    /// to MPH.
    /// </summary>
    public IEnumerable<NamedModel<string>> AvailableCultures { get; } =
    [
        new NamedModel<string>("en-US", "English"),
        new NamedModel<string>("ja-JP", "Japanese"),
        new NamedModel<string>("ko-KR", "Korean"),
        new NamedModel<string>("es-ES", "Spanish"),
        new NamedModel<string>("zh-Hant", "Chinese")
    ];

    /// <summary>
    /// Leaves every service null; only OnNavigateFrom guards against that, and other members would
    /// throw NullReferenceException.
    /// </summary>
    internal LoginViewModel()
    {
    }

    public LoginViewModel(
        IApplicationController appController,
        IConfigurationProvider configurationProvider,
        ILocalizationStateProvider localizationStateProvider,
        ILocalizationService localizationService,
        IAppWindowService windowService,
        INotificationService notifications,
        IDataService dataService)
    {
        _appController = appController ?? throw new ArgumentNullException(nameof(appController));
        _configuration = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
        _localizationState = localizationStateProvider ??
                             throw new ArgumentNullException(nameof(localizationStateProvider));
        _localizationService = localizationService ?? throw new ArgumentNullException(nameof(localizationService));
        _windowService = windowService ?? throw new ArgumentNullException(nameof(windowService));
        _notifications = notifications ?? throw new ArgumentNullException(nameof(notifications));
        _dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));

        // StartWith seeds the current IsLoginEnabled value so CanExecute is right before the first
        // change arrives; ObserveOnUI routes later changes through that extension before the
        // command sees them.
        _loginCommand = ReactiveCommandFactory.CreateAsyncTask(
            _appController.State.IsLoginEnabledChanged
                .StartWith(_appController.State.IsLoginEnabled)
                .ObserveOnUI(),
            Login);

        // Seeded from controller state and handed back to the controller on each Login call.
        RememberMe = _appController.State.RememberMe;
    }

    public ICommand LoginCommand => _loginCommand;

    public string LoginError
    {
        get => _loginError;
        set => this.RaiseAndSetIfChanged(ref _loginError, value);
    }

    public string Username
    {
        get => _username;
        set
        {
            this.RaiseAndSetIfChanged(ref _username, value);
            // Editing a credential clears any shown error or progress text, but MessageType keeps
            // its last value.
            LoginError = string.Empty;
        }
    }

    public string Password
    {
        get => _password;
        set
        {
            this.RaiseAndSetIfChanged(ref _password, value);
            LoginError = string.Empty;
        }
    }

    public bool RememberMe
    {
        get => _rememberMe;
        set => this.RaiseAndSetIfChanged(ref _rememberMe, value);
    }

    public bool IsLoggedIn
    {
        get => _isLoggedIn;
        private set => this.RaiseAndSetIfChanged(ref _isLoggedIn, value);
    }

    public NamedModel<string> SelectedCulture
    {
        get
        {
            // Recomputed on each read from the process-wide default culture, so a culture outside
            // the list, such as "fr-FR", yields null.
            return AvailableCultures.FirstOrDefault(m => m.Model == CultureInfo.DefaultThreadCurrentCulture?.Name);
        }
        set
        {
            // Null or an unchanged culture is ignored, so reselecting the same entry neither
            // rewrites configuration nor fires notifications.
            if (value != null && value.Model != CultureInfo.DefaultThreadCurrentCulture?.Name)
            {
                _configuration.DefaultCultureName = value.Model;

                // Number formatting stays en-US whatever the language; picking "es-ES" still
                // formats 1.5 with a dot, not a comma.
                var newCulture = new CultureInfo(value.Model) { NumberFormat = new CultureInfo("en-US", false).NumberFormat };
                CultureInfo.CurrentCulture = newCulture;
                CultureInfo.CurrentUICulture = newCulture;
                // The two default properties make threads started later use the new culture too;
                // the first two change only the calling thread.
                CultureInfo.DefaultThreadCurrentCulture = newCulture;
                CultureInfo.DefaultThreadCurrentUICulture = newCulture;

                // Sent after all four culture properties change, so listeners read the new
                // culture.
                _localizationState.CurrentCultureChanged.Send();


                // With no argument this raises change for SelectedCulture itself, through the
                // caller member name.
                this.RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// A user's stored unit wins; only None falls back to the language. Example: user null with
    /// "ja-JP" gives KPH, while a stored MPH with "ja-JP" stays MPH.
    /// </summary>
    private async Task EnsureVelocityUnit(string language, User user = null)
    {
        var velocityUnit = MeasureVelocity.None;

        if (user != null)
        {
            velocityUnit = await _dataService.VelocityUnitsConfiguration.GetUserStoredVelocityUnit(user);
        }

        if (velocityUnit is MeasureVelocity.None)
        {
            velocityUnit = language switch
            {
                "en-US" => MeasureVelocity.MPH,
                "ja-JP" => MeasureVelocity.KPH,
                "ko-KR" => MeasureVelocity.KPH,
                "zh-Hant" => MeasureVelocity.KPH,
                "es-ES" => MeasureVelocity.MPH,
                _ => MeasureVelocity.MPH
            };
        }

        _localizationService.MeasureVelocity = velocityUnit;
        // The unit is assigned before the notification so listeners see the new value.
        _localizationState.CurrentMeasureVelocityChanged.Send();
    }

    /// <summary>
    /// Returns the state unchanged unless it is offline, the user is an external customer, the
    /// server answers within the timeout, and the user picks the second button.
    /// </summary>
    private async Task<ApplicationState> ChooseOfflineOrOnlineMode(ApplicationState appState)
    {
        if (!appState.Offline)
        {
            this.LogDebug(LogArea.Authentication, "No need to choose offline or online mode because user logged in online.");
            return appState;
        }
        
        if (appState.User?.Role != UserRole.ExternalCustomer)
        {
            this.LogDebug(LogArea.Authentication, "No need to choose offline or online mode because user is not external customer.");
            return appState;
        }
        
        if (!await _dataService.Offline.CheckConnection(CheckConnectionTimeout))
        {
            this.LogDebug(LogArea.Authentication, $"No need to choose offline or online mode because no connection" +
                     $" to server in {CheckConnectionTimeout.Seconds}s.");
            return appState;
        }
        
        this.LogDebug(LogArea.Authentication, "Choose offline or online mode ...");
        
        var userChoice = await _notifications.ShowCustomMessage(
            Master.ConfirmOfflineMode,
            Master.Login,
            MessageIcon.Information,
            [Master.RemainOffline, Master.SwitchToCloud]);

        // Index 1 is the second button, SwitchToCloud; any other result, including a dismissed
        // dialog, keeps offline mode.
        if (userChoice != 1)
        {
            return appState;
        }
        // The with expression builds a copy with only Offline changed; the incoming state is not
        // altered.
        var popupResult = appState with { Offline = false };
        return popupResult;
    }

    private static readonly TimeSpan CheckConnectionTimeout = TimeSpan.FromSeconds(3);

    public async Task Login()
    {
        // Progress text shows before the first await and is replaced on success or failure.
        LoginError = Master.LoginInProgress;
        MessageType = LoginErrorMessageType.InfoLoginInProgress;

        try
        {
            var appState = await _appController.Login(
                RememberMe,
                async st =>
                {
                    // The controller runs this callback with the state it obtained; the throw here
                    // reaches the catch below and ends up as the no-permissions message.
                    if (!st.User.ValidateUserScopes())
                    {
                        throw new LoginFailedException(AuthenticationError.AccessDenied);
                    }

                    return await ChooseOfflineOrOnlineMode(st);
                    });

            // Uses the thread culture that SelectedCulture last set, and the logged-in user's
            // stored preference if one exists.
            await EnsureVelocityUnit(CultureInfo.CurrentCulture.Name, appState.User);

            IsLoggedIn = true;
            LoginError = string.Empty;
            MessageType = LoginErrorMessageType.None;

            this.LogInformation(LogArea.Authentication, "User logged in {@Action}, {@Language}",
                ["Loggedin", SelectedCulture?.Name]);
        }
        catch (Exception e)
        {
            // Any exception that is not a LoginFailedException is mapped as the enum's default
            // value, so both switches below use whatever arm that value matches.
            var error = (e as LoginFailedException)?.Error ?? default;
            LoginError = GetErrorText(error);
            MessageType = GetErrorType(error);
        }
        finally
        {
            // Runs on success and on failure, bringing the app window back to the front after the
            // login attempt.
            _windowService.Activate();
        }
    }
    
    /// <summary>
    /// Several errors share a text: both token time errors point to the machine clock, and
    /// AccessDenied reuses the no-permissions text.
    /// </summary>
    private string GetErrorText(AuthenticationError error) => error switch
    {
        AuthenticationError.Response => Errors.InvalidResponse,
        AuthenticationError.AccessToken => Errors.InvalidAccessToken,
        AuthenticationError.InvalidState => Errors.InvalidStateInResponse,
        AuthenticationError.Failed => Errors.UnknownLoginError,
        AuthenticationError.NoPermissions => Errors.ErrorNoPermissions,
        AuthenticationError.TokenNotYetValid => Errors.MachineClockError,
        AuthenticationError.TokenExpired => Errors.MachineClockError,
        AuthenticationError.AccessDenied=> Errors.ErrorNoPermissions,
        _ => Errors.UnknownLoginError
    };

    /// <summary>
    /// Token validity errors share AccessToken and AccessDenied shares NoPermission, so the kind
    /// can be coarser than the text.
    /// </summary>
    private LoginErrorMessageType GetErrorType(AuthenticationError error) => error switch
    {
        AuthenticationError.None => LoginErrorMessageType.None,
        AuthenticationError.Failed => LoginErrorMessageType.Unknown,
        AuthenticationError.AccessToken => LoginErrorMessageType.AccessToken,
        AuthenticationError.NoPermissions => LoginErrorMessageType.NoPermission,
        AuthenticationError.InvalidState => LoginErrorMessageType.InvalidState,
        AuthenticationError.Response => LoginErrorMessageType.Response,
        AuthenticationError.TokenNotYetValid => LoginErrorMessageType.AccessToken,
        AuthenticationError.TokenExpired => LoginErrorMessageType.AccessToken,
        AuthenticationError.AccessDenied => LoginErrorMessageType.NoPermission,
        _ => LoginErrorMessageType.Unknown
    };

    #region IRoutableViewModel Implementation

    public bool IsFullScreen => false;

    public void OnNavigateTo(IRootViewModel nextViewModel)
    {
    }

    /// <summary>
    /// Because this method is async void, the caller does not wait for the automatic login to
    /// finish.
    /// </summary>
    public async void OnNavigateFrom(IRootViewModel previousViewModel)
    {
        LoginError = string.Empty;
        MessageType = LoginErrorMessageType.None;

        // Only the parameterless constructor leaves the controller null; returning here skips the
        // auto-login check.
        if (_appController == null)
        {
            return;
        }

        // A null task from CanTryAutoLogin is treated as false, so no automatic login is tried.
        var autoLogin = await (_appController.CanTryAutoLogin() ?? Task.FromResult(false));
        if (autoLogin)
          await Login();
    }

    #endregion
}
