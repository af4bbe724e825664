/*
 * Static login and logout hooks. Configure must run first, or a login skips both the callback and
 * the regeneration of the instance id.
 */
namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetryAuthEvents
{
    private static TelemetrySessionContext? _sessionContext;
    private static Action? _onLogin;

    public static void Configure(TelemetrySessionContext sessionContext, Action? onLogin = null)
    {
        _sessionContext = sessionContext;
        _onLogin = onLogin;
    }

    public static void TrackLogin()
    {
        // The callback and id regeneration run before "app.login" is tracked, so the login is
        // recorded after the session change.
        _onLogin?.Invoke();
        _sessionContext?.RegenerateServiceInstanceId();
        TelemetryUserActivityWriter.Track("app.login");
    }

    public static void TrackLogout()
    {
        TelemetryUserActivityWriter.Track("app.logout");
    }
}
