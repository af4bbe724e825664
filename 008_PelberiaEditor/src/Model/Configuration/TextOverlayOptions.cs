/*
 * Persists text overlay tool settings: font, alignment, colors, stroke and line styles, timing and
 * auto-pause values, a toolbar setup per key, and default shape appearance data. Most values are
 * nullable and simply stay null when absent from JSON. The alignments, DisplayForFullClip and
 * TimingMode get defaults through DefaultValue plus Populate instead. Clone keeps the base copy
 * but gives it a new LayoutProperties, and since LayoutProperties carries no state, all its
 * instances compare equal.
 */
using System.Collections.Immutable;
using System.ComponentModel;
using Newtonsoft.Json;
using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using StrokeTypes = Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes;
using LineArrowTypes = Pelberia.Client.Skia.Shapes.Abstraction.Line.LineArrowTypes;
using LineElementTypes = Pelberia.Client.Skia.Shapes.Abstraction.Line.LineElementTypes;

namespace Pelberia.Editor.Model.Configuration;

public class TextOverlayOptions : OptionsBase<TextOverlayOptions>
{
    public override ushort LatestVersion => 3;

    public double FontSize { get; set; }

    public string? FontName { get; set; }
    public bool TextWrapping { get; set; }
    public bool AutoShrinkText { get; set; }

    public bool IsFontBold { get; set; }

    public bool IsFontItalic { get; set; }

    public bool IsFontUnderlined { get; set; }

    public bool IsFontStroked { get; set; }

    [DefaultValue(HorizontalAlignments.Center)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public HorizontalAlignments HorizontalAlignment { get; set; }

    [DefaultValue(VerticalAlignments.Center)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public VerticalAlignments VerticalAlignment { get; set; }

    public Color? FillColor { get; set; }

    public Color? OutlineColor { get; set; }

    public Color? TextColor { get; set; }

    public ushort? StrokeThickness { get; set; }

    public StrokeTypes? StrokeType { get; set; }

    public LineElementTypes? LineElementType { get; set; }

    public LineArrowTypes? LineBeginArrowType { get; set; }

    public LineArrowTypes? LineEndArrowType { get; set; }

    public ArrowDirection? ArrowElementType { get; set; }

    public int? Duration { get; set; }

    public int? InTime { get; set; }

    public int? OutTime { get; set; }

    public bool? AutoPauseEnabled { get; set; }

    public bool? DismissAfterAutoPause { get; set; }

    public int? AutoPauseDuration { get; set; }

    public FillStyle? FillStyle { get; set; }

    /// <summary>
    /// Although nullable, a missing value still deserializes to true rather than null because of
    /// Populate.
    /// </summary>
    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool? DisplayForFullClip { get; set; }

    /// <summary>
    /// When missing from JSON, the timing mode falls back to Relative.
    /// </summary>
    [DefaultValue(TimingMode.Relative)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public TimingMode TimingMode { get; set; }

    public LayoutProperties? LayoutProperties { get; set; }

    /// <summary>
    /// An immutable dictionary of immutable arrays: neither the map nor any toolbar list can change
    /// in place, so an update means assigning a new dictionary. Populate without DefaultValue
    /// leaves it null when absent.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public ImmutableDictionary<string, ImmutableArray<OverlayToolData>>? TextOverlayToolbarSetupPerSportIdDictionary { get; set; }

    public TextOverlayCanvasShapeAppearanceData? DefaultBtoShapeAppearanceData { get; set; }

    /// <summary>
    /// A null LayoutProperties on the original still becomes a non-null, empty instance on the
    /// copy.
    /// </summary>
    public override object Clone()
    {
        var newCopy = (TextOverlayOptions)base.Clone();
        newCopy.LayoutProperties = new();
        return newCopy;
    }
}

/// <summary>
/// Holds no state, so every instance is interchangeable with any other.
/// </summary>
public class LayoutProperties
{
    /// <summary>
    /// Any non-null argument counts as equal, and only null does not.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A constant hash code stays consistent with Equals treating all non-null objects as equal,
    /// which hash-based collections require.
    /// </summary>
    public override int GetHashCode()
    {
        return 0;
    }
}

/// <summary>
/// Init-only toolbar entry: its properties can be set only in an object initializer, so a change
/// means creating a new instance.
/// </summary>
public class OverlayToolData
{
    public string? ItemName { get; init; }
    public Pelberia.Client.Controls.TextOverlay.ViewModels.Enums.MenuKind Kind { get; init; }
    public Pelberia.Client.Skia.Primitives.ShapeType ShapeType { get; init; }
    public TextOverlayCanvasShapeAppearanceData? AppearanceData { get; init; }
}
