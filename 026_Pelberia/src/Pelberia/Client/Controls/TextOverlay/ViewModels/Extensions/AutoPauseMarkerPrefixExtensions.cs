/*
 * Builds and recognizes auto-pause marker ids: the prefix "AutoPause_" followed by a position in
 * seconds, formatted with the invariant culture so ids match across locales.
 */
using Pelberia.Client.Skia.Shapes.Interfaces;
using System.Globalization;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;

public static class AutoPauseMarkerPrefixExtensions
{
    public static bool IsAutoPauseMarker(string markerType)
    {
        return markerType.StartsWith("AutoPause_", StringComparison.Ordinal);
    }

    /// <summary>
    /// Uses the shape's in-time in seconds, so it yields the same id as GetMarkerTypeIdForPosition
    /// for that value; the shape must carry a text overlay configuration.
    /// </summary>
    internal static string GetMarkerTypeId(this IShape shape) => $"AutoPause_{shape.InPosition().ToString(CultureInfo.InvariantCulture)}";

    public static string GetMarkerTypeIdForPosition(this double position) => $"AutoPause_{position.ToString(CultureInfo.InvariantCulture)}";
}
