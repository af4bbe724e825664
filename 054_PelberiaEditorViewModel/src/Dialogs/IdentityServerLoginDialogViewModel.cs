/*
 * Runs the editor's login inside a dialog that hosts an identity server web page. Initialize asks
 * the authentication service to log in, passing this dialog. OnBrowserNavigated then watches each
 * page the browser reaches and settles the shared _browserRequestTask with a BrowserResult once
 * the redirect URI arrives or the connection drops. On success the dialog closes, a sport is
 * chosen if the user context needs one, and the app is marked initialized. On failure a message
 * from GetError is shown, and RetryLoginCommand runs Initialize again.
 */
using System;
using JetBrains.Annotations;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Security;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Client.Security.Authentication;
using Pelberia.Data;
using LanvaLix.Sport;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Browser;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs
{

    public class IdentityServerLoginDialogViewModel : IdentityServerDialogViewModelBase
    {
        /// <summary>
        /// Last login page seen, kept so that a jump to the home login page can be sent back to it.
        /// </summary>
        private Uri _loginUri;

        private readonly IEventManager _eventManager;
        private readonly IDependencyInjectionContainer _container;
        private readonly IOnline _online;

        public IdentityServerLoginDialogViewModel(
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker,
            IAuthenticationService authenticationService,
            IUserContextManager userContextManager,
            IIdentityServerConfiguration identityServerConfiguration,
            IDependencyInjectionContainer container,
            ILoginDialogFactory loginDialogFactory,
            IOnline online) :
            base(infrastructureBroker, appBroker, authenticationService, userContextManager, identityServerConfiguration, loginDialogFactory)
        {
            _eventManager = infrastructureBroker.EventManager;
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _online = online ?? throw new ArgumentNullException(nameof(online));

            // Tied to Disposables so the command is released with the dialog.
            RetryLoginCommand = ReactiveCommand.CreateFromTask(OnRetryLoginCommand).DisposeWith(Disposables);

            // Starts true so the dialog opens in the in-progress state before any page has been
            // reached.
            IsLoginInProgress = true;
        }

        public override string Title
        {
            get { return "Login"; }
        }

        public ICommand RetryLoginCommand { get; }

        public override bool IsCloseableByEscape
        {
            get { return false; }
        }

        public override bool ShowShutdownApplicationButton
        {
            get { return true; }
        }

        public override async Task Initialize()
        {
            // Runs the error command with null ahead of the attempt; the same command later
            // receives the failure text.
            ShowErrorCommand.Execute(null);

            Reset();

            IsLoading = true;

            var loginResult = await _authenticationService.LogInAsync(this);

            IsLoading = false;

            var loginError = GetError(loginResult);

            if (loginError == null)
            {
                GoBack();

                // The sport dialog is awaited, so AppInitialized and the refresh event come only
                // after it closes.
                if (_userContextManager.NeedsSportSelection(out var availableSports))
                {
                    await DialogService.OpenSelectSportDialog(_eventManager, _container, availableSports);
                }

                // Signed in with a sport: what waited for the app to be ready runs now, and the
                // edits lists load the user's edits.
                EventManagerExtensions.AppInitialized = true;
                _eventManager.Raise<RefreshEditsEvent, EditTypeEventArgs>(new EditTypeEventArgs());
            }
            else
            {
                ShowErrorCommand.Execute(loginError);
                // Cleared on failure; OnBrowserNavigated sets it true again when the redirect page
                // is reached.
                IsLoginInProgress = false;
            }
        }

        /// <summary>
        /// Maps a login result to a message, with null meaning success. IsSuccess with IsAuthorized
        /// gives null, and IsSuccess without it gives the permission text. Only a failed result is
        /// checked for IsOffline, so an offline failure gets the connectivity text and any other
        /// failure gets the generic one.
        /// </summary>
        [CanBeNull]
        private string GetError(ILoginResult loginResult)
        {
            if (loginResult.IsSuccess)
            {
                if (loginResult.IsAuthorized)
                    return null;

                Logger.Information("Login failed - unauthorized. {LoginResultError}", loginResult.Error);
                return "Your account currently does not have permission\nto run the Synergy Editor application.\nTo request access, please contact\nyour Synergy Sales representative.";
            }

            if (loginResult.IsOffline)
            {
                Logger.Information("User attempted to log in while offline.");
                return "Connectivity cannot be established for login.\nIf you plan to work offline, be sure to log in or stay logged in before disconnecting;\noffline login is not supported.";
            }

            Logger.Information("Login failed with unrecoverable error. {LoginResultError}", loginResult.Error);
            return "Login failed. Please contact Synergy Support to identify the problem.";
        }

        public override void OnBrowserNavigated(Uri uri)
        {
            if (_identityServerConfiguration.IsLoginUri(uri))
                _loginUri = uri;

            // Landing on the home login page after a login page was seen points Url back at the
            // remembered login page.
            if (_identityServerConfiguration.IsHomeLoginUri(uri) && _loginUri != null)
                Url = _loginUri.AbsoluteUri;

            base.OnBrowserNavigated(uri);

            // The redirect URI's query is read for an "error" value. For example, "?error=x" gives
            // UserCancel with Error "x", while a query without it, or no query, gives Success with
            // the whole URI as Response.
            if (_identityServerConfiguration.IsIdentityServerRedirectUri(uri))
            {
                IsLoginInProgress = true;

                string error = null;

                var collection = HttpUtility.ParseQueryString(uri.Query);
                if (collection.Count > 0)
                {
                    error = collection["error"];
                    if (!string.IsNullOrEmpty(error))
                    {
                        Logger.Warning("Failed to login, {@error}, {@callback}", error, uri.AbsoluteUri);
                        IsLoginInProgress = false;
                    }
                }

                _browserRequestTask.TrySetResult(new BrowserResult
                {
                    Error = error,
                    Response = uri.ToString(),
                    ResultType = string.IsNullOrEmpty(error) ? BrowserResultType.Success : BrowserResultType.UserCancel
                });
            }
            else if (!_online.IsConnected)
            {
                // Any other page reached while disconnected ends the browser request as a
                // UserCancel carrying this text; IsLoginInProgress is left unchanged here.
                var errorMessage = "Went offline";

                _browserRequestTask.TrySetResult(new BrowserResult
                {
                    Error = errorMessage,
                    Response = uri.ToString(),
                    ResultType = BrowserResultType.UserCancel
                });
            }
            else
            {
                // An ordinary page is showing while connected, so the in-progress flag is cleared.
                IsLoginInProgress = false;
            }
        }

        /// <summary>
        /// Exceptions from the retried Initialize are logged and swallowed, so the command itself
        /// does not fault.
        /// </summary>
        private async Task OnRetryLoginCommand()
        {
            try
            {
                await Initialize();
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Failed to retry login");
            }
        }
    }
}
