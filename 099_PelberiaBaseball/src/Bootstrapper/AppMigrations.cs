/*
 * TryMigrate, run after app setup, has an empty body and does no work.
 */
namespace Pelberia.Baseball.Bootstrapper;

internal static class AppMigrations
{
    internal static void TryMigrate()
    {
    }
}
