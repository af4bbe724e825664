using System.Reactive;
using System.Reactive.Linq;
using Pelberia.Security.IdentityServer;

namespace TelvaRia.App.Services;

/// <summary>
/// The desktop's sleep and wake notices for the sign-in's token refresh: the desktop start
/// listens to none, so both sequences are empty and the refresh runs on its own timer.
/// </summary>
public class SystemService : ISystemService
{
    public IObservable<Unit> Suspended => Observable.Empty<Unit>();

    public IObservable<Unit> Resumed => Observable.Empty<Unit>();
}
