namespace Pelberia.Client.Skia.Shapes.Enums;

/// <summary>
/// Timing mode for controlling how text overlays are displayed during media playback.
/// </summary>
public enum TimingMode
{
    /// <summary>
    /// Pause mode: Text overlay displays for X milliseconds, then media pauses.
    /// This is the default mode for all shapes.
    /// Used with <c>PauseDuration</c> (via DurationTime / OutTime).
    /// </summary>
    Pause = 0,

    /// <summary>
    /// Display for X seconds: Text overlay displays for X milliseconds without pausing.
    /// Used with <c>DisplayForXSeconds</c>.
    /// </summary>
    DisplayForXSeconds = 1,

    /// <summary>
    /// Display for full clip: Text overlay displays for entire media duration.
    /// Used with <c>DisplayForFullClip</c>.
    /// </summary>
    DisplayForFullClip = 2,

    /// <summary>
    /// Times relative to the clip (the default the editor options load with).
    /// </summary>
    Relative = 3,

    /// <summary>
    /// Times absolute on the media (set by the V3 options migration).
    /// </summary>
    Absolute = 4,

    /// <summary>
    /// Timing picked by the slide layout template: its text shows for the whole slide.
    /// </summary>
    Auto = DisplayForFullClip,

    /// <summary>
    /// Never shown: such shapes appear in no generated image.
    /// </summary>
    None = 6,
}
