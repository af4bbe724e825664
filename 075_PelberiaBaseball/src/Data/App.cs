using ApplicationId = LanvaLix.Config.ApplicationId;

namespace Pelberia.Baseball.Data;

/// <summary>
/// The application id under which the baseball client keeps its own records (saved reports,
/// velocity units) on the server.
/// </summary>
internal static class App
{
    public const ApplicationId AppId = ApplicationId.BaseballClient;
}
