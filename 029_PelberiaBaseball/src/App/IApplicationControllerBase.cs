/*
 * Contract for controlling login: it exposes the state provider, an auto-login check, login with a
 * callback, DisableLogin returning an IDisposable, and logout.
 */
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.App;

public interface IApplicationControllerBase
{
    public IApplicationStateProvider State { get; }

    public Task<bool> CanTryAutoLogin();

    public Task<ApplicationState> Login(bool rememberMe, Func<ApplicationState, Task<ApplicationState>> callback);

    public IDisposable DisableLogin();

    public Task Logout();
}
