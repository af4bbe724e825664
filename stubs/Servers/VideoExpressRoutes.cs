// Stand-in of the VideoExpress REST API and its file downloads.
namespace Pelberia.Servers;

public static class VideoExpressRoutes
{
    public static void Map(WebApplication app, Store store)
    {
    }
}
