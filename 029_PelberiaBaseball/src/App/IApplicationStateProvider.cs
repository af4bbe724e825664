/*
 * Read side of application state: a stream of changes, the current snapshot and login details,
 * plus a LoggedIn stream derived from them.
 */
using System.Reactive.Linq;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.App;

public interface IApplicationStateProvider
{
    public IObservable<ApplicationStateChange> Changed { get; }

    public ApplicationState Current { get; }

    public ApplicationStateChangeReason LastChangeReason { get; }

    public string? AccessToken { get; }

    public bool IsLoginEnabled { get; }

    public bool RememberMe { get; }

    public IObservable<User?> LoggedIn
    {
        get
        {
            var loggedIn = Changed.Where(x => x.Reason == ApplicationStateChangeReason.LogIn)
                .Select(x => x.New.User);
            var currentUser = Current.User;
            // The current user is read once, when the property is accessed. If there is one, it is
            // emitted first, followed by the users from later LogIn changes.
            return currentUser != null ? loggedIn.StartWith(currentUser) : loggedIn;
        }
    }

    public IObservable<bool> IsLoginEnabledChanged { get; }
}
