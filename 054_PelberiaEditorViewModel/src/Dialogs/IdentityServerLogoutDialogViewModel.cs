/*
 * Runs logout inside the identity server dialog. Initialize asks the authentication service to log
 * out, passing this dialog, and closes the dialog with GoBack once that call returns.
 * OnBrowserNavigated settles the shared _browserRequestTask as soon as the post-logout redirect or
 * the logout page is reached.
 */
using System;
using JetBrains.Annotations;
using Pelberia.Data.Web;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Security;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Client.Security.Authentication;
using Pelberia.Data;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Browser;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class IdentityServerLogoutDialogViewModel : IdentityServerDialogViewModelBase
    {
        public IdentityServerLogoutDialogViewModel(
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker,
            IAuthenticationService authenticationService,
            IUserContextManager userContextManager,
            IIdentityServerConfiguration identityServerConfiguration,
            ILoginDialogFactory loginDialogFactory) :
            base(infrastructureBroker, appBroker, authenticationService, userContextManager, identityServerConfiguration, loginDialogFactory)
        { }

        public override string Title
        {
            get { return "Logout"; }
        }

        public override bool ShowShutdownApplicationButton
        {
            get { return false; }
        }

        public override async Task Initialize()
        {
            // IsLoading covers only the logout call; GoBack runs after it has completed.
            IsLoading = true;

            await _authenticationService.LogOutAsync(this);

            IsLoading = false;

            GoBack();
        }

        public override void OnBrowserNavigated(Uri uri)
        {
            // Either page counts as logout done, and the result is always Success with no error
            // and the URI as Response. Unlike the login dialog, the base handler runs after the
            // request is settled.
            if (_identityServerConfiguration.IsIdentityServerPostLogoutRedirectUri(uri) ||
                _identityServerConfiguration.IsLogoutUri(uri))
            {
                _browserRequestTask.TrySetResult(new BrowserResult
                {
                    Error = null,
                    Response = uri.ToString(),
                    ResultType = BrowserResultType.Success
                });
            }

            base.OnBrowserNavigated(uri);
        }
    }
}
