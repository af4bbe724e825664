/*
 * Gives typed views of a shape's configuration, plus the timing helpers built on them. Each
 * accessor casts Configuration to one interface and returns null on a mismatch. The timing methods
 * read the text overlay configuration's in-time and duration as seconds, and the auto-pause checks
 * require TimingMode.Pause. TryGetAutoPauseMarkerPosition joins these checks with the marker id
 * from AutoPauseMarkerPrefixExtensions.
 */
using DynamicData.Kernel;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;

public static class ShapeExtensions
{
    public static ITextOverlayShapeConfiguration? TextOverlayConfiguration(this IWithShapeConfiguration shape)
    {
        return shape.Configuration as ITextOverlayShapeConfiguration;
    }

    public static IArrowShapeConfiguration? ArrowShapeConfiguration(this IWithShapeConfiguration shape)
    {
        return shape.Configuration as IArrowShapeConfiguration;
    }

    public static IDashedOutlineConfiguration? DashedOutlineConfiguration(this IWithShapeConfiguration shape)
    {
        return shape.Configuration as IDashedOutlineConfiguration;
    }

    public static IBulkTextOverlayConfiguration? BulkTextOverlayConfiguration(this IWithShapeConfiguration shape)
    {
        return shape.Configuration as IBulkTextOverlayConfiguration;
    }

    public static IEditableTextBoxConfiguration? EditableTextBoxConfiguration(this IWithShapeConfiguration shape)
    {
        return shape.Configuration as IEditableTextBoxConfiguration;
    }
    
    public static ILineBaseShapeConfiguration? LineBaseShapeConfiguration(this IWithShapeConfiguration shape)
    {
        return shape.Configuration as ILineBaseShapeConfiguration;
    }

    public static ISpotlightConfiguration? SpotlightConfiguration(this IWithShapeConfiguration shape)
    {
        return shape.Configuration as ISpotlightConfiguration;
    }

    /// <summary>
    /// Default shapes may always switch timing mode. Other shapes may not when they are live
    /// freehand drawings or carry a bulk text overlay or title slide text box configuration.
    /// </summary>
    public static bool CanSetTimingMode(this IShape s)
    {
        return s.IsDefault || (s is not IFreeHandDrawableShape { IsLive: true } &&
               s.Configuration is not IBulkTextOverlayConfiguration && s.Configuration is not ITitleSlideTextBoxShapeConfiguration);
    }

    /// <summary>
    /// Assumes a text overlay configuration is present; without one, the null-forgiving access
    /// throws a NullReferenceException.
    /// </summary>
    public static double InPosition(this IShape shape)
    {
        return shape.TextOverlayConfiguration()!.InTime.TotalSeconds;
    }

    /// <summary>
    /// Gives the end of the shape's visible span: duration combined with in-time through SafeAdd,
    /// in seconds.
    /// </summary>
    public static double OutPosition(this IShape shape)
    {
        return shape.TextOverlayConfiguration()!.DurationTime.SafeAdd(shape.TextOverlayConfiguration()!.InTime)
                    .TotalSeconds;
    }

    public static bool IsSetForAutoPause(this IShape shape)
    {
        return shape.TextOverlayConfiguration().IsSetForAutoPause();
    }

    public static bool IsSetForAutoPause(this ITextOverlayShapeConfiguration? config)
    {
        return config is not null && config.TimingMode == TimingMode.Pause;
    }

    /// <summary>
    /// True only for pause-timed configurations whose in-time is within tolerance of position by
    /// NearEqualTo; both values are compared in milliseconds, so tolerance is in milliseconds too.
    /// </summary>
    public static bool IsNearDismissingPosition(this ITextOverlayShapeConfiguration? config, TimeSpan position, double tolerance)
    {
        return config is not null
               && config.TimingMode is TimingMode.Pause
               && FrameworkExtensions.NearEqualTo(config.InTime.TotalMilliseconds, position.TotalMilliseconds, tolerance);
    }

    /// <summary>
    /// Returns None unless the shape is pause-timed; the marker id embeds the same in-time seconds
    /// as the returned position.
    /// </summary>
    public static Optional<AutoPauseMarkerPosition> TryGetAutoPauseMarkerPosition(this IShape shape)
    {
        return shape.IsSetForAutoPause()
            ? new AutoPauseMarkerPosition(shape.GetMarkerTypeId(), shape.InPosition())
            : Optional<AutoPauseMarkerPosition>.None;
    }
}
