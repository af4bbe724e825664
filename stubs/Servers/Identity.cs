// Stand-in of the identity server (sign-in without a form).
namespace Pelberia.Servers;

public static class Identity
{
    public static void Map(WebApplication app, Store store)
    {
    }
}
