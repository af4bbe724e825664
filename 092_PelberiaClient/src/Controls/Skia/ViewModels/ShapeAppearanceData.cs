/*
 * Swaps a shape's appearance for another configuration's and keeps what it replaced, so the change
 * can be reversed. SetAndCollectAppearance walks five groups: border color, border thickness,
 * fill, fill style and text. For each group that both the shape and the source support, it saves
 * the shape's current values into these properties, then copies the source's values onto the
 * shape. RestoreAppearance later writes the saved values back. Properties stay null for groups
 * never collected, and the JSON converters handle the nullable colors when the object is
 * serialized.
 */
using Newtonsoft.Json;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels.Helpers;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public class ShapeAppearanceData : IShapeAppearanceData
{
    [JsonConverter(typeof(NullableSKColorJsonConverter))]
    public SKColor? BorderColor { get; set; }

    public ushort? BorderThickness { get; set; }

    [JsonConverter(typeof(NullableSKColorJsonConverter))]
    public SKColor? Fill { get; set; }

    public FillStyle? FillStyle { get; set; }

    public string FamilyName { get; set; }

    public ushort? FontSize { get; set; }

    public bool? IsBold { get; set; }

    public bool? IsItalic { get; set; }

    public bool? IsUnderline { get; set; }

    public bool? IsStroked { get; set; }

    public SKTextAlign? HorizontalAlignment { get; set; }

    public VerticalAlignment? VerticalAlignment { get; set; }

    [JsonConverter(typeof(NullableSKColorJsonConverter))]
    public SKColor? Color { get; set; }

    /// <summary>
    /// The cast throws InvalidCastException for a shape without IWithShapeConfiguration. Each
    /// ShapeConfigExtensions call yields that group's configuration or null, and the argument's
    /// type selects the private overload. Groups are independent, so a shape exposing only fill
    /// changes just Fill.
    /// </summary>
    public virtual void SetAndCollectAppearance(IShape shape, IShapeConfiguration sourceConfig)
    {
        var withConfiguration = (IWithShapeConfiguration)shape;
        SetAndCollectAppearance(ShapeConfigExtensions.ShapeConfigurationWithBorder(withConfiguration), sourceConfig);
        SetAndCollectAppearance(ShapeConfigExtensions.ShapeConfigurationWithBorderThickness(withConfiguration), sourceConfig);
        SetAndCollectAppearance(ShapeConfigExtensions.ShapeConfigurationWithFill(withConfiguration), sourceConfig);
        SetAndCollectAppearance(ShapeConfigExtensions.ShapeConfigurationWithFillStyle(withConfiguration), sourceConfig);
        SetAndCollectAppearance(ShapeConfigExtensions.TextConfiguration(withConfiguration), sourceConfig);
    }

    /// <summary>
    /// Both the shape and sourceConfig must support the group, or the method returns and
    /// BorderColor keeps any value from an earlier call on this instance. The old value is read
    /// before the write; in the other order the saved value would be the source's.
    /// </summary>
    private void SetAndCollectAppearance(IShapeConfigurationWithBorder configuration, IShapeConfiguration sourceConfig)
    {
        if (configuration == null)
        {
            return;
        }
        if (sourceConfig is not IShapeConfigurationWithBorder source)
        {
            return;
        }
        BorderColor = configuration.BorderColor;
        configuration.BorderColor = source.BorderColor;
    }

    /// <summary>
    /// Follows the same save-then-apply pattern; on a fresh instance an unsupported source leaves
    /// BorderThickness null.
    /// </summary>
    private void SetAndCollectAppearance(IShapeConfigurationWithBorderThickness configuration, IShapeConfiguration sourceConfig)
    {
        if (configuration == null)
        {
            return;
        }
        if (sourceConfig is not IShapeConfigurationWithBorderThickness source)
        {
            return;
        }
        BorderThickness = configuration.BorderThickness;
        configuration.BorderThickness = source.BorderThickness;
    }

    /// <summary>
    /// The fill group is handled the same way and independently of border support in either
    /// configuration.
    /// </summary>
    private void SetAndCollectAppearance(IShapeConfigurationWithFill configuration, IShapeConfiguration sourceConfig)
    {
        if (configuration == null)
        {
            return;
        }
        if (sourceConfig is not IShapeConfigurationWithFill source)
        {
            return;
        }
        Fill = configuration.Fill;
        configuration.Fill = source.Fill;
    }

    /// <summary>
    /// Fill style is saved and replaced under the same both-sides condition.
    /// </summary>
    private void SetAndCollectAppearance(IShapeConfigurationWithFillStyle configuration, IShapeConfiguration sourceConfig)
    {
        if (configuration == null)
        {
            return;
        }
        if (sourceConfig is not IShapeConfigurationWithFillStyle source)
        {
            return;
        }
        FillStyle = configuration.FillStyle;
        configuration.FillStyle = source.FillStyle;
    }

    /// <summary>
    /// All nine text values move as one unit: either every one is saved and replaced, or none is.
    /// Each pair saves the shape's value before overwriting it with the source's.
    /// </summary>
    private void SetAndCollectAppearance(IShapeTextConfiguration shapeTextConfiguration, IShapeConfiguration sourceConfig)
    {
        if (shapeTextConfiguration == null)
        {
            return;
        }
        if (sourceConfig is not IShapeTextConfiguration source)
        {
            return;
        }
        FamilyName = shapeTextConfiguration.FamilyName;
        shapeTextConfiguration.FamilyName = source.FamilyName;
        FontSize = shapeTextConfiguration.FontSize;
        shapeTextConfiguration.FontSize = source.FontSize;
        IsBold = shapeTextConfiguration.IsBold;
        shapeTextConfiguration.IsBold = source.IsBold;
        IsItalic = shapeTextConfiguration.IsItalic;
        shapeTextConfiguration.IsItalic = source.IsItalic;
        IsUnderline = shapeTextConfiguration.IsUnderline;
        shapeTextConfiguration.IsUnderline = source.IsUnderline;
        IsStroked = shapeTextConfiguration.IsStroked;
        shapeTextConfiguration.IsStroked = source.IsStroked;
        HorizontalAlignment = shapeTextConfiguration.HorizontalAlignment;
        shapeTextConfiguration.HorizontalAlignment = source.HorizontalAlignment;
        VerticalAlignment = shapeTextConfiguration.VerticalAlignment;
        shapeTextConfiguration.VerticalAlignment = source.VerticalAlignment;
        Color = shapeTextConfiguration.Color;
        shapeTextConfiguration.Color = source.Color;
    }

    /// <summary>
    /// Writes back only fields that hold a value, so any group never collected keeps the shape's
    /// present look. No cast is needed because the parameter is already IWithShapeConfiguration,
    /// and running it again just reassigns the same stored values.
    /// </summary>
    public virtual void RestoreAppearance(IWithShapeConfiguration shape)
    {
        RestoreAppearance(ShapeConfigExtensions.ShapeConfigurationWithBorder(shape));
        RestoreAppearance(ShapeConfigExtensions.ShapeConfigurationWithBorderThickness(shape));
        RestoreAppearance(ShapeConfigExtensions.ShapeConfigurationWithFill(shape));
        RestoreAppearance(ShapeConfigExtensions.ShapeConfigurationWithFillStyle(shape));
        RestoreAppearance(ShapeConfigExtensions.TextConfiguration(shape));
    }

    /// <summary>
    /// A null BorderColor leaves the current border color in place rather than clearing it.
    /// </summary>
    private void RestoreAppearance(IShapeConfigurationWithBorder configurationWithBorder)
    {
        if (configurationWithBorder == null)
        {
            return;
        }
        if (BorderColor.HasValue)
        {
            configurationWithBorder.BorderColor = BorderColor.Value;
        }
    }

    private void RestoreAppearance(IShapeConfigurationWithBorderThickness shapeConfigurationWithBorderThickness)
    {
        if (shapeConfigurationWithBorderThickness == null)
        {
            return;
        }
        if (BorderThickness.HasValue)
        {
            shapeConfigurationWithBorderThickness.BorderThickness = BorderThickness.Value;
        }
    }

    private void RestoreAppearance(IShapeConfigurationWithFill shapeConfigurationWithFill)
    {
        if (shapeConfigurationWithFill == null)
        {
            return;
        }
        if (Fill.HasValue)
        {
            shapeConfigurationWithFill.Fill = Fill.Value;
        }
    }

    private void RestoreAppearance(IShapeConfigurationWithFillStyle shapeConfigurationWithFillStyle)
    {
        if (shapeConfigurationWithFillStyle == null)
        {
            return;
        }
        if (FillStyle.HasValue)
        {
            shapeConfigurationWithFillStyle.FillStyle = FillStyle.Value;
        }
    }

    /// <summary>
    /// FamilyName is a string, so a null check rather than HasValue marks it as not collected.
    /// Every text field is checked separately, so an instance deserialized with only FontSize
    /// restores only the font size.
    /// </summary>
    private void RestoreAppearance(IShapeTextConfiguration shapeTextConfiguration)
    {
        if (shapeTextConfiguration == null)
        {
            return;
        }
        if (FamilyName != null)
        {
            shapeTextConfiguration.FamilyName = FamilyName;
        }
        if (FontSize.HasValue)
        {
            shapeTextConfiguration.FontSize = FontSize.Value;
        }
        if (IsBold.HasValue)
        {
            shapeTextConfiguration.IsBold = IsBold.Value;
        }
        if (IsItalic.HasValue)
        {
            shapeTextConfiguration.IsItalic = IsItalic.Value;
        }
        if (IsUnderline.HasValue)
        {
            shapeTextConfiguration.IsUnderline = IsUnderline.Value;
        }
        if (IsStroked.HasValue)
        {
            shapeTextConfiguration.IsStroked = IsStroked.Value;
        }
        if (HorizontalAlignment.HasValue)
        {
            shapeTextConfiguration.HorizontalAlignment = HorizontalAlignment.Value;
        }
        if (VerticalAlignment.HasValue)
        {
            shapeTextConfiguration.VerticalAlignment = VerticalAlignment.Value;
        }
        if (Color.HasValue)
        {
            shapeTextConfiguration.Color = Color.Value;
        }
    }
}
