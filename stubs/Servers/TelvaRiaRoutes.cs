// Stand-in of TelvaRia's data routes (basketball) and the heat map API.
namespace Pelberia.Servers;

public static class TelvaRiaRoutes
{
    public static void Map(WebApplication app, Store store)
    {
    }
}
