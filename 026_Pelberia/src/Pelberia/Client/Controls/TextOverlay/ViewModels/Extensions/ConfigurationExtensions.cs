/*
 * Casts a shape's configuration to the text overlay configuration, giving null when it has another
 * type or is null.
 */
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;

internal static class ConfigurationExtensions
{
    internal static ITextOverlayShapeConfiguration? OverlayConfiguration(this IShape shape)
    {
        return shape.Configuration as ITextOverlayShapeConfiguration;
    }
}
