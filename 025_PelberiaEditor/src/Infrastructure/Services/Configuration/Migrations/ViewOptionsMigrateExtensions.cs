/*
 * Gathers the three single last-shown announcement ids of data below version 2 into the
 * ShownAnnouncementIds collection, skipping null ids, then stamps LatestVersion. The version is
 * written even when no migration ran, so the fold happens once per stored options object.
 */
using System.Collections.Immutable;
using Serilog;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Infrastructure.Services.Configuration.Migrations;

public static class ViewOptionsMigrateExtensions
{
    public static void MigrateIfNeeded(this ViewOptions options)
    {
        if (options.Version < options.LatestVersion)
        {
            Log.Logger.Information("Migration for ViewOptions needed {CurrentVersion}, {LatestVersion}",
                options.Version,
                options.LatestVersion);

            if (options.Version < 2)
            {
                // A missing collection becomes empty first so the Add calls below have something
                // to add to.
                options.ShownAnnouncementIds ??= [];
                if (options.LastShownAnnouncementId != null)
                {
                    // Add returns the collection with the id included, and that result is assigned
                    // back to the property.
                    options.ShownAnnouncementIds =
                        options.ShownAnnouncementIds.Add(options.LastShownAnnouncementId);
                }

                if (options.LastShownTextAnnouncementId != null)
                {
                    options.ShownAnnouncementIds =
                        options.ShownAnnouncementIds.Add(options.LastShownTextAnnouncementId);
                }

                if (options.LastShownWhatsNewAnnouncementId != null)
                {
                    options.ShownAnnouncementIds =
                        options.ShownAnnouncementIds.Add(options.LastShownWhatsNewAnnouncementId);
                }

                Log.Logger.Information("Applied Migration for ViewOptions V2");
            }
        }

        options.Version = options.LatestVersion;
    }
}
