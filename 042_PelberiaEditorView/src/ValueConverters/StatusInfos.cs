using Avalonia.Media;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// What a share status shows: its icon resource and its tooltip.
    /// </summary>
    public record ShareStatusInfo(object? Resource, string? Tooltip);

    /// <summary>
    /// What an offline availability state shows; the converter reads one property by name
    /// (Resource, Color or Tooltip).
    /// </summary>
    public record OfflineAvailabilityStatusInfo(object? Resource = null, IBrush? Color = null, string? Tooltip = null);
}
