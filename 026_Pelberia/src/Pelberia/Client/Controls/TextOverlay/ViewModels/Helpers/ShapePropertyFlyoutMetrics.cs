using Avalonia;
using System.Runtime.CompilerServices;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;

/// <summary>
/// Where the per-tool flyout host places the property panel relative to the
/// calling slider. Below is the default for the canvas-size flyouts (Stroke,
/// Corner Radius); Above is for the mid-canvas angle sliders (Rotation, Export
/// Scale) so the slider stays visible while dragging; InsideBottom is for the
/// canvas-spanning Opacity slider, where the panel resides inside the canvas's
/// bottom edge with a small inset.
/// </summary>
public enum ShapePropertyFlyoutPlacement
{
    /// <summary>
    /// Below is ordinal 0, so an unset placement value falls back to Below.
    /// </summary>
    Below,

    /// <summary>
    /// Opens the panel over the slider so the dragged thumb is not covered.
    /// </summary>
    Above,

    /// <summary>
    /// Kept inside the canvas because the Opacity slider spans its full width.
    /// </summary>
    InsideBottom
};

/// <summary>
/// Sizing tokens shared by the Color / Opacity / Stroke property popups so they
/// read as one set instead of three loosely-related panels. Content width is
/// supplied per popup at call site (color picker ≈ 320); the height and gap
/// land in the same range everywhere, while the outer padding grows ~50% over
/// the historical value (8 → 12) so panels breathe inside the editor.
/// </summary>
public static class ShapePropertyFlyoutMetrics
{
    /// <summary>
    /// Uniform spacing between the host canvas, the toolbar above/below, and
    /// the flyout content. Matches the historical color-picker spacing so the
    /// three flyouts share one visual rhythm instead of three near-misses.
    /// </summary>
    public const float Gap = 12f;
}
