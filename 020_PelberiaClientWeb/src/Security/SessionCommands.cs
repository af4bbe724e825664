using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Security;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Client.Web.Security
{
    /// <summary>
    /// Class SessionCommands.
    /// </summary>
    /// <seealso cref="ISessionCommands" />
    public class SessionCommands : ISessionCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// Provides common methods for SessionCommands
        /// </summary>
        /// <param name="webApiClient"></param>
        /// <param name="settings"></param>
        /// <param name="uriBuilder"></param>
        public SessionCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }
        /// <summary>
        /// Logins the specified user name.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="synergySite">Name of the synergy site.</param>
        /// <param name="userHostAddress">The user host address.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <utmdoc primaryGroup="Session" functionType="general" group="Commands">Commands for work with session.</utmdoc>
        /// <utmdoc functionType="post" name="Login">This command is used to get the session with the provided credentials.</utmdoc>
        public Task<LoginResult> Login(string userName, string password, SynergySite synergySite, string userHostAddress, CancellationToken cancellationToken = default)
        {
            // userHostAddress is not part of the request, so only the site, user name and password
            // are sent.
            var uri = uriBuilder.Create(settings.SecurityBaseAddress, "session", "login");

            var loginRequest = new LoginRequest
            {
                Site = synergySite,
                Password = password,
                UserName = userName
            };

            return webApiClient.Post<LoginRequest, LoginResult>(uri, loginRequest, cancellationToken);
        }

        /// <summary>
        /// Logouts this instance.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <utmdoc functionType="get" name="Logout">This command is used to log out the session.</utmdoc>
        public Task Logout(string token = null, CancellationToken cancellationToken = default)
        {
            // The token argument is not used here. The response body is read as a string and then
            // dropped.
            var uri = uriBuilder.Create(settings.SecurityBaseAddress, "session", "logout");
            return webApiClient.Get<string>(uri, cancellationToken);
        }

        /// <summary>
        /// Verify code and save validation of token.
        /// </summary>
        /// <param name="verify">The verify.</param>
        /// <param name="token">The token.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <utmdoc functionType="post" name="Verify Code">This command is used to verify the code and save the token validation.</utmdoc>
        public Task<AccessToken> VerifyCode(VerifyCode verify, string token = null, CancellationToken cancellationToken = default)
        {
            // The token argument is not sent; only the verify body is posted.
            var uri = uriBuilder.Create(settings.SecurityBaseAddress, "session", "verifycode");

            return webApiClient.Post<VerifyCode, AccessToken>(uri, verify, cancellationToken);
        }

        /// <summary>
        /// Authenticates the specified login.
        /// </summary>
        /// <param name="login">The login.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <utmdoc functionType="post" name="Authenticate">This command is used to authenticate the user.</utmdoc>
        public Task<bool> Authenticate(LoginRequest login, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(settings.SecurityBaseAddress, "session", "authenticate");

            return webApiClient.Post<LoginRequest, bool>(uri, login, cancellationToken);
        }

        /// <summary>
        /// Check access. It contains: availible resources, allowed actions and fingerprints.
        /// Actions are used only for url resources of session service.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <utmdoc functionType="get" name="Check Access">This command is used to check the session access, that contains availible resources, allowed actions and fingerprints.</utmdoc>
        public Task<SessionAccess> CheckAccess(string token = null, CancellationToken cancellationToken = default)
        {
            // The token argument is not added to the request.
            var uri = uriBuilder.Create(settings.SecurityBaseAddress, "session", "checkaccess");

            return webApiClient.Get<SessionAccess>(uri, cancellationToken);
        }

        /// <summary>
        /// Sends the code to email.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <utmdoc functionType="get" name="Send Code To Email">This command is used to send a code to email that is in the token.</utmdoc>
        public Task<bool> SendCodeToEmail(string token = null, CancellationToken cancellationToken = default)
        {
            // The token argument is not added to the request; the server picks the email address
            // from the token.
            var uri = uriBuilder.Create(settings.SecurityBaseAddress, "session", "sendcodetoemail");

            return webApiClient.Get<bool>(uri, cancellationToken);
        }
    }
}
