// Stand-in of the shared areas of the Pelberia web API (security, config storages, sport, health checks, log and telemetry sinks).
namespace Pelberia.Servers;

public static class SharedAreas
{
    public static void Map(WebApplication app, Store store)
    {
    }
}
