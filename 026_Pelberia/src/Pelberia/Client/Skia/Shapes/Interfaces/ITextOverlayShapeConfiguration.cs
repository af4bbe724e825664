using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Skia.Shapes.Enums;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Defines configuration settings for text overlay shapes in the text overlay system.
/// Extends the base rectangle configuration with text-specific properties including
/// content, placeholder text, text alignment, and dimension tracking for
/// text overlay elements like labels, titles, and annotations.
/// </summary>
public interface ITextOverlayShapeConfiguration : IRotatableRectangleBaseConfiguration
{
    /// <summary>
    /// Timeline duration: start (In time). Editor display time is <c>InTime</c>, not a separate property.
    /// </summary>
    TimeSpan InTime { get => TimeSpan.Zero; set {} }

    /// <summary>
    /// Timeline duration: length of the interval starting at <c>InTime</c>.
    /// </summary>
    TimeSpan DurationTime { get => TimeSpan.Zero; set {} }

    /// <summary>
    /// Timeline duration: end (Out time). Editor display time is <c>OutTime</c>, not a separate property.
    /// </summary>
    TimeSpan OutTime { get => TimeSpan.Zero; set {} }

    /// <summary>
    /// Gets or sets the auto-pause duration in seconds. 0 = disabled, 2-10 = enabled duration.
    /// </summary>
    int AutoPauseDuration { get => 0; set { } }

    /// <summary>
    /// Gets or sets whether auto-pause is enabled.
    /// </summary>
    bool AutoPauseEnabled { get => false; set { } }

    /// <summary>
    /// Whether this overlay is dismissed from the active view stack when an auto-pause marker is hit.
    /// DismissAfterAutoPause (persisted, default true) — runtime only. Ignored when Display For: X Seconds is primary
    /// (that mode expires on media clock per the overlay contract).
    /// </summary>
    bool DismissAfterAutoPause { get => false; set { } }

    /// <summary>
    /// Gets or sets a value indicating whether the overlay should display for the full media clip duration.
    /// When true, the overlay remains visible for entire media playback regardless of timing/duration values.
    /// </summary>
    bool DisplayForFullClip { get => false; set { } }

    /// <summary>
    /// Gets or sets the element horizontal alignment.
    /// </summary>
    HorizontalAlignments ElementHorizontalAlignment { get => HorizontalAlignments.None; set {} }

    /// <summary>
    /// Gets or sets the element vertical alignment.
    /// </summary>
    VerticalAlignments ElementVerticalAlignment { get => VerticalAlignments.None; set {} }

    /// <summary>
    /// Gets or sets the timing mode for this overlay.
    /// Exactly one mode is true at a time (flipflop invariant).
    /// </summary>
    TimingMode TimingMode { get => TimingMode.Pause; set => _ = value; }

    /// <summary>
    /// Determines whether this overlay should be visible at the specified time.
    /// </summary>
    bool ShouldBeVisibleAt(TimeSpan time);

    /// <summary>
    /// Reads TimingMode from PropertyContainer boolean flags.
    /// Called during Client configuration loading.
    /// </summary>
    void ReadTimingModeFromProperties();

    /// <summary>
    /// Writes TimingMode to PropertyContainer boolean flags.
    /// Called before serialization to Server.
    /// </summary>
    void WriteTimingModeToProperties();
}
