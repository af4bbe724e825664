// Stand-in of Baseball's data routes.
namespace Pelberia.Servers;

public static class BaseballRoutes
{
    public static void Map(WebApplication app, Store store)
    {
    }
}
