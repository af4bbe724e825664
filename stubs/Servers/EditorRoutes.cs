// Stand-in of the Editor's data routes.
namespace Pelberia.Servers;

public static class EditorRoutes
{
    public static void Map(WebApplication app, Store store)
    {
    }
}
