/*
 * Runs the login screen. Its commands are bound to the view, and IsIdle switches Login and
 * FilmExchange off while any login or logout is running. Login sends Email and Password to the
 * user service when no identity server authority URL is configured, and calls the parameterless
 * login otherwise. After a successful login from either path, OnLoginSuccess makes sure a sport is
 * selected, initializes the HomeScreenViewModel resolved from the Splat locator and navigates to
 * StartMenuViewModel. MainViewModel starts TryLoginWithSavedCredentials once it has navigated
 * here, so a stored login can skip the form.
 */
using Avalonia.Threading;
using ReactiveUI;
using Splat;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class LoginViewModel
        : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        private readonly IUserService _userService;
        private readonly INavigationService _navigation;
        private readonly INotificationService _notifications;
        private readonly IAppWindowManager _windowManager;
        private readonly IConfigurationService _configuration;
        private readonly IUserPreferencesService _userPreferences;
        private bool _IsVisible = true;
        private string _email;
        private string _password;
        private bool _IsIdle;
        private string _message;
        private readonly string LogTemplate = "{Class}.{Method}@{Time}: {Message}";

        public LoginViewModel(
            IScreen screen,
            IUserService userService,
            INavigationService navigation,
            INotificationService notifications,
            IAppWindowManager windowManager,
            IConfigurationService configuration,
            IUserPreferencesService userPreferences)
        {
            if (screen == null)
            {
                throw new ArgumentNullException(nameof(screen));
            }

            if (userService == null)
            {
                throw new ArgumentNullException(nameof(userService));
            }

            if (navigation == null)
            {
                throw new ArgumentNullException(nameof(navigation));
            }

            if (notifications == null)
            {
                throw new ArgumentNullException(nameof(notifications));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            _userService = userService;
            _navigation = navigation;
            _notifications = notifications;
            _windowManager = windowManager;
            _configuration = configuration;
            // The user preferences are null-checked inline, with the same exception type as the
            // checks above.
            _userPreferences = userPreferences ?? throw new ArgumentNullException(nameof(userPreferences));

            HostScreen = screen;

            // The command can run only while IsIdle is true, and Login sets IsIdle to false first,
            // so a second click is ignored until Login's finally block runs.
            LoginCommand = ReactiveCommand.CreateFromTask(
                Login,
                this.WhenAnyValue(vm => vm.IsIdle));

            // This command is gated on IsIdle like LoginCommand, so the film exchange invite
            // window cannot be opened while a login is in progress.
            FilmExchangeCommand = ReactiveCommand.Create(
                windowManager.OpenActivateFilmExchangeInvite,
                this.WhenAnyValue(vm => vm.IsIdle));

            // This command has no can-execute gate, so the forgot-password page opens in the
            // browser even during a login.
            ForgotPasswordCommand = ReactiveCommand.Create(
                () => Helpers.OpenInBrowser(VideoExpress.Core.Resources.Hyperlinks.ForgotPassword));

            // This command has no gate either, because ForceLogout sets and restores IsIdle
            // itself.
            ForceLogoutCommand = ReactiveCommand.CreateFromTask(
                ForceLogout);

            // The backing field starts as false. Setting it to true after the commands exist
            // raises the change, and that change enables LoginCommand and FilmExchangeCommand.
            IsIdle = true;
        }

        /// <summary>
        /// This method is async void, so the caller cannot await it or see its errors. A result
        /// with Success false quietly leaves the form showing, and an exception is only logged. In
        /// both cases the finally block clears the in-progress message and makes the screen idle
        /// again.
        /// </summary>
        internal async void TryLoginWithSavedCredentials()
        {
            try
            {
                IsIdle = false;
                Message = VideoExpress.Core.Resources.Login.LoginInProgress;

                var result = await _userService.LoginWithSavedCredentials();
                if (result.Success)
                {
                    await OnLoginSuccess();
                }
            }
            catch (Exception x)
            {
                this.Log().Error(x, "Login with saved credentials failed.");
            }
            finally
            {
                Message = null;
                IsIdle = true;
            }
        }

        private async Task Login()
        {
            IsIdle = false;
            Message = null;
            try
            {
                LoginResult result;
                // A null or empty authority URL selects the email and password login. Any other
                // value uses the user service's own login flow, and Email and Password are not
                // used.
                if (string.IsNullOrEmpty(_configuration.IdentityServerAuthorityUrl))
                {
                    result = await _userService.Login(Email, Password);
                }
                else
                {
                    result = await _userService.Login();
                }

                if (result.Success)
                {
                    await OnLoginSuccess();
                }
                else
                {
                    // A login that returns without an exception but has Success false gets the
                    // generic authentication-failed dialog.
                    await _notifications.ShowCustomMessage(
                        VideoExpress.Core.Resources.Master.AuthenticationFailed,
                        VideoExpress.Core.Resources.Master.LoginFailed,
                        MessageButtons.OK,
                        MessageIcon.Error);
                }
            }
            catch (Exception x)
            {
                // An exception during login or navigation shows its raw message to the user
                // instead of logging it.
                await _notifications.ShowCustomMessage(
                    x.Message,
                    VideoExpress.Core.Resources.Master.Error,
                    MessageButtons.OK,
                    MessageIcon.Error);
            }
            finally
            {
                IsIdle = true;

                // Runs after success, failure and errors alike. It brings the main window back to
                // the front and passes force so that it still runs when the window
                // already looks active.
                await _windowManager.ActivateMainWindow(force: true);
            }
        }

        /// <summary>
        /// Sets a sport preference only when needed. Example: with the preference set to None and
        /// the credential's Sports equal to {A}, A is picked without asking. With Sports {A, B} and
        /// a saved preference C, the dialog opens with A preselected, and its result overwrites the
        /// preference.
        /// </summary>
        private async Task EnsureSportSelection()
        {
            // A saved sport counts as valid only if it is not None and is still in the
            // credential's sport list.
            if (_userPreferences.Sport != Model.Sport.None
                && _userService.Credential.Sports.Contains(_userPreferences.Sport))
            {
                // there is already a valid sport selection
                return;
            }

            if (_userService.Credential.Sports.Count == 1)
            {
                // there's only one available sport, there can't be any other sport selection
                _userPreferences.Sport = _userService.Credential.Sports.First();
                return;
            }

            _userPreferences.Sport = await _windowManager.ShowSportSelectionDialog(
                _userService.Credential.Sports,
                _userService.Credential.Sports.First());
        }

        /// <summary>
        /// The sport selection is awaited before the home screen is initialized and the start menu
        /// is shown, so both see the final preference.
        /// </summary>
        private async Task OnLoginSuccess()
        {
            await EnsureSportSelection();

            var screen = Locator.Current.GetService<HomeScreenViewModel>();
            screen.Initialize();
            _navigation.NavigateTo<StartMenuViewModel>();
        }

        /// <summary>
        /// There is no catch block, so an exception from the forced logout goes to the command once
        /// the finally block has restored IsIdle.
        /// </summary>
        private async Task ForceLogout()
        {
            IsIdle = false;
            Message = null;
            try
            {
                await _userService.Logout(forceLogout: true);
            }
            finally
            {
                IsIdle = true;
            }
        }

        public IScreen HostScreen { get; }

        /// <summary>
        /// This is the route segment RoutingState uses for this view model.
        /// </summary>
        public string UrlPathSegment => "Login";

        public ICommand LoginCommand { get; }

        public ICommand FilmExchangeCommand { get; }

        public ICommand ForgotPasswordCommand { get; }

        public ICommand ForceLogoutCommand { get; }

        public string Email
        {
            get => _email;
            set => this.RaiseAndSetIfChanged(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => this.RaiseAndSetIfChanged(ref _password, value);
        }

        public bool IsIdle
        {
            get => _IsIdle;
            private set { this.RaiseAndSetIfChanged(ref _IsIdle, value); }
        }

        public string Message
        {
            get => _message;
            private set { this.RaiseAndSetIfChanged(ref _message, value); }
        }

        public bool IsVisible
        {
            get => _IsVisible;
            private set { this.RaiseAndSetIfChanged(ref _IsVisible, value); }
        }
    }
}
