/*
 * Answers IAuthentication calls without contacting any server. Browser login yields an offline
 * result, and credential login echoes the given user name and tokens back as a successful offline
 * result. Exchange-token login reports failure, and code verification throws. The only state is
 * the session store taken from the factory, and Logout clears the session key from it.
 */
using Pelberia.Data.Authentication;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Composition.OfflineSupport;
using Pelberia.Client;
using LanvaLix;
using LanvaLix.Security;

using Duende.IdentityModel.OidcClient.Browser;

namespace Pelberia.Data.Local
{
    public class LocalAuthentication : IAuthentication
    {
        private readonly IPermanentStore<SessionContainer> _sessionStore;

        public LocalAuthentication(IPermanentStoreFactory permanentStoreFactory)
        {
            _sessionStore = permanentStoreFactory.CreateSessionStore();
        }

        public Task<IAuthenticationResult> Login(IBrowser browser, IIdentityServerConfiguration serverConfiguration, SynergySite? site)
        {
            return Task.FromResult<IAuthenticationResult>(new AuthenticationResult("Offline")
            {
                IsOffline = true,
            });
        }

        public Task<IAuthenticationResult> Login(IUserCredentials credentials, IIdentityServerConfiguration serverConfiguration, CancellationToken cancellationToken)
        {
            // The credentials are not checked; whatever user name and tokens are supplied come
            // back in a successful offline login.
            return Task.FromResult<IAuthenticationResult>(new AuthenticationResult(true)
            {
                IsOffline = true,
                Email = credentials.UserName,
                Tokens = credentials.Tokens,
            });
        }

        public Task<IAuthenticationResult> LoginWithExchangeToken(IUserCredentials credentials, IIdentityServerConfiguration serverConfiguration)
        {
            return Task.FromResult<IAuthenticationResult>(new AuthenticationResult(false));
        }

        public async Task Logout(IUserContext user, IBrowser browser, IIdentityServerConfiguration configuration)
        {
            // Removes just the Constants.SessionKey entry from the session store; nothing is sent
            // to a server.
            await _sessionStore.Remove<string>([Constants.SessionKey]);
        }

        public Task<AccessToken> VerifyCode(VerifyCode verifyCode)
        {
            // Code verification needs the online service, so it fails outright here instead of
            // returning a result.
            throw new NotSupportedInOfflineModeException("Can't verify code while in offline mode", nameof(VerifyCode));
        }
    }
}
