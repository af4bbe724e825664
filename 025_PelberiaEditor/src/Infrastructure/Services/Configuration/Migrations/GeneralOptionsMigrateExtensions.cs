/*
 * Raises a stored cache-clearing period of exactly one day to seven days; any other value stays as
 * it is.
 */
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Infrastructure.Services.Configuration.Migrations;

internal static class GeneralOptionsMigrateExtensions
{
    public static void MigrateIfNeeded(this GeneralOptions options)
    {
        if (options.ClearCacheAfterDays == 1)
        {
            options.ClearCacheAfterDays = 7;
        }
    }
}
