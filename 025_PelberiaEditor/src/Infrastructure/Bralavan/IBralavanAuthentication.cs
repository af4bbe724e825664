/*
 * Exposes a client identifier and cancellable asynchronous login and logout calls, each completing
 * with an authentication result.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Infrastructure.Bralavan;

public interface IBralavanAuthentication
{
    string ClientId { get; }

    Task<IAuthenticationResult> Login(CancellationToken cancellationToken = default);
    Task<IAuthenticationResult> Logout(CancellationToken cancellationToken = default);
}
