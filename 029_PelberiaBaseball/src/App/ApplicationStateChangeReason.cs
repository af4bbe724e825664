/*
 * Reasons carried by ApplicationStateChange. IApplicationStateProvider.LoggedIn filters on LogIn,
 * and ApplicationStateChange.Empty uses None.
 */
namespace Pelberia.Baseball.App;

public enum ApplicationStateChangeReason
{
    None,
    LogIn,
    LoggingOut,
    LoggedOut,
    SwitchingToOffline,
    SwitchedToOffline,
    SwitchingToCloud,
    SwitchToCloudFailed,
    SwitchToCloudCanceled,
    SwitchedToCloud,
    SyncToCloudStarted,
    SyncToCloudCanceled,
    SyncToCloudCompleted,
    MainScreenChanged,
    AggregateRootSelected,
    ExceptionHandled,
    UserChanged,
    DemoChanged,
    OnlineStateChanged,
    State,
    Results,
    Saved
}
