/*
 * Login returns a LoginResult from a user name, password and site, with an optional host address,
 * and VerifyCode returns an AccessToken. Every call except Login and Authenticate takes an
 * optional token defaulting to null, and all take a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Api.Commands.Security
{
    /// <summary>
    /// Sign-in session: login, code verification, access check and logout.
    /// </summary>
    public interface ISessionCommands
    {
        Task<LoginResult> Login(string userName, string password, SynergySite synergySite, string userHostAddress = null, CancellationToken cancellationToken = default);
        Task Logout(string token = null, CancellationToken cancellationToken = default);
        Task<AccessToken> VerifyCode(VerifyCode verify, string token = null, CancellationToken cancellationToken = default);
        Task<bool> Authenticate(LoginRequest login, CancellationToken cancellationToken = default);
        Task<SessionAccess> CheckAccess(string token = null, CancellationToken cancellationToken = default);
        Task<bool> SendCodeToEmail(string token = null, CancellationToken cancellationToken = default);
    }
}
