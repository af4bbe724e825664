/*
 * Text and style settings for one shape type within one template. TemplateId and ShapeType form
 * the key the TaggingOptions extension methods search by. The two alignments fall back to Center
 * when absent from JSON. The nullable colors and border thickness stay null when not stored, and
 * the other values take their type defaults.
 */
using System.Drawing;
using System.ComponentModel;
using Newtonsoft.Json;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;

namespace Pelberia.Editor.Model.Configuration;

public class TaggingTemplateShapeToolOptions : OptionsBase<TaggingTemplateShapeToolOptions>
{
    /// <summary>
    /// Null is a valid key value and matches only entries whose TemplateId is also null.
    /// </summary>
    public string? TemplateId { get; set; }

    public ShapeType ShapeType { get; set; }

    public ushort FontSize { get; set; }

    public string? FontName { get; set; }

    public bool IsFontBold { get; set; }

    public bool IsFontItalic { get; set; }

    public bool IsFontUnderlined { get; set; }

    [DefaultValue(SKTextAlign.Center)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public SKTextAlign HorizontalAlignment { get; set; }

    [DefaultValue(VerticalAlignment.Center)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public VerticalAlignment VerticalAlignment { get; set; }

    public Color? FillColor { get; set; }

    public Color? BorderColor { get; set; }

    public Color? TextColor { get; set; }

    public ushort? BorderThickness { get; set; }
}
