/*
 * Upgrades stored text overlay options step by step: below version 2 the outline and fill colors
 * are reset to theme defaults and stroke thickness to 6, below version 3 the timing mode becomes
 * Absolute, and each applied step is logged. The checks are separate ifs, so version 1 data
 * receives both steps. The version is then set to LatestVersion whether or not any step ran.
 */
using Serilog;
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Editor.Model.Configuration;
using static Pelberia.Client.Controls.TextOverlay.ViewModels.ShapeFactory;

namespace Pelberia.Editor.Infrastructure.Services.Configuration.Migrations;

public static class TextOverlayOptionsMigrateExtensions
{
    public static void MigrateIfNeeded(this TextOverlayOptions options)
    {
        if (options.Version < options.LatestVersion)
        {
            Log.Logger.Information("Migration for TextOverlayOptions needed {CurrentVersion}, {LatestVersion}",
                options.Version,
                options.LatestVersion);

            if (options.Version < 2)
            {
                options.OutlineColor = SynergyThemeV2Defaults.BorderColor.ToLegacyColor();
                options.FillColor = SynergyThemeV2Defaults.FillColor.ToLegacyColor();
                options.StrokeThickness = 6;
                Log.Logger.Information("Applied Migration for TextOverlayOptions V2");
            }

            if (options.Version < 3)
            {
                options.TimingMode = TimingMode.Absolute;
                Log.Logger.Information("Applied Migration for TextOverlayOptions V3");
            }
        }

        // Stamped outside the version check so an already current object is left at the same
        // version.
        options.Version = options.LatestVersion;
    }

    /// <summary>
    /// Copies the four SkiaSharp channel bytes one to one into the legacy Color type.
    /// </summary>
    private static Color ToLegacyColor(this SKColor skColor)
    {
        return new Color
        {
            A = skColor.Alpha,
            R = skColor.Red,
            G = skColor.Green,
            B = skColor.Blue
        };
    }
}
