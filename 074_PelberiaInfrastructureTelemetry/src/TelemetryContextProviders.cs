/*
 * Holds the app, user and view providers taken from the options for static access. Null options
 * clear all three, and so does Clear.
 */
namespace Pelberia.Infrastructure.Telemetry;

internal static class TelemetryContextProviders
{
    internal static IAppContextProvider? App { get; private set; }
    internal static IUserContextProvider? User { get; private set; }
    internal static IViewContextProvider? View { get; private set; }

    internal static void Configure(OpenTelemetryOptions options)
    {
        App = options?.AppContextProvider;
        User = options?.UserContextProvider;
        View = options?.ViewContextProvider;
    }

    internal static void Clear()
    {
        App = null;
        User = null;
        View = null;
    }
}
