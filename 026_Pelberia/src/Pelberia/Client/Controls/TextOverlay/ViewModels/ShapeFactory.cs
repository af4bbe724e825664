/*
 * Builds text-overlay canvas shapes, clones existing ones and produces their starting
 * configurations. Create takes the caller's configuration or, when none is given, asks
 * GetDefaultConfiguration, which builds a base in CreateConfiguration and then lets each injected
 * policy adjust it in turn. CopyConfiguration and the three default-colour getters also go through
 * GetDefaultConfiguration, so the policies shape their results too. The History property is the
 * one piece of shared state: whatever value it holds at the moment of a Create or Clone call is
 * handed to the text box shapes built then.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using Pelberia.Controls.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

// ITextOverlayDefaultConfigPolicy, the config policies, stands in ITextOverlayDefaultConfigPolicy.cs.

public class ShapeFactory : ITextOverlayShapeFactory
{
    /// <summary>
    /// Static colour and thickness set; Parse reads each hex string once, when the class is first
    /// used, and the parsed colours are then held.
    /// </summary>
    public static class SynergyThemeV1Defaults
    {
        public static SKColor FillColor { get; } = SKColor.Parse("#CB5881C1");
        public static SKColor BorderColor { get; } = SKColor.Parse("#FF2A66B1");
        public const ushort BorderThickness = 2;
    }

    /// <summary>
    /// Fallback style used by CreateConfiguration and by the default-colour getters; its
    /// transparent fill means shapes built from it show no fill unless a policy sets one.
    /// </summary>
    public static class SynergyThemeV2Defaults
    {
        public static SKColor FillColor { get; } = SKColors.Transparent;
        public static SKColor BorderColor { get; } = SKColor.Parse("#FFFFC107");
        public const ushort BorderThickness = 6;
    }
    
    /// <summary>
    /// Policies in the order they are applied, so a later policy can override a value set by an
    /// earlier one.
    /// </summary>
    private readonly ITextOverlayDefaultConfigPolicy[] _defaultConfigPolicies;

    /// <summary>
    /// With no policies, every default configuration is exactly what CreateConfiguration builds.
    /// </summary>
    public ShapeFactory()
        : this(System.Array.Empty<ITextOverlayDefaultConfigPolicy>())
    {
    }

    public ShapeFactory(IEnumerable<ITextOverlayDefaultConfigPolicy> defaultConfigPolicies)
    {
        // A null sequence is treated as empty; ToArray copies the sequence once, so a lazy source
        // is enumerated only here, and later changes to it do not reach the factory.
        _defaultConfigPolicies = defaultConfigPolicies?.ToArray() ?? System.Array.Empty<ITextOverlayDefaultConfigPolicy>();
    }

    /// <summary>
    /// Turns a type, an id and optional configuration and bounds into a shape.
    /// </summary>
    public IResizableShape Create(ShapeType type, System.Guid shapeId, IShapeConfiguration? shapeConfiguration = null, SKRect? bounds = null)
    {
        // A supplied configuration is used as given, with no policies applied; only a null one is
        // replaced by the policy-adjusted default.
        var configuration = shapeConfiguration ?? GetDefaultConfiguration(type);
        var shape = CreateShape(type, shapeId, bounds, configuration);
        // Set on every shape returned from Create, whichever branch built it.
        shape.ShowOutlineSubstituteWhenTransparent = false;
        return shape;
    }

    /// <summary>
    /// Create and return shape
    /// </summary>
    private IResizableShape CreateShape(ShapeType type, System.Guid shapeId, SKRect? bounds, IShapeConfiguration config)
    {
        // Each case casts the configuration with "as", which yields null when the object does not
        // implement the expected interface, and that value goes straight to the constructor; the
        // "!" cases only suppress the nullable warning and add no check.
        switch (type)
        {
            case ShapeType.Arrow:
                return new ArrowShape(config as IArrowShapeConfiguration, shapeId, bounds);
            case ShapeType.OutlinedRectangle:
                return new OutlinedRectangleShape(config as IOutlinedRectangleConfiguration, shapeId, bounds);
            case ShapeType.Circle:
                return new CircleShape(config as ICircleConfiguration, shapeId, bounds);
            case ShapeType.Line:
                return new TextOverlayLineShape(config as ITextOverlayLineShapeConfiguration, shapeId, bounds);
            case ShapeType.FreeHand:
                return new FreeHandDrawShape((config as IFreeHandDrawConfiguration)!, false, shapeId, bounds);
            case ShapeType.FreeHandLive:
                return new FreeHandDrawShape((config as IFreeHandDrawConfiguration)!, true, shapeId, bounds);
            case ShapeType.EditableTextBox:
                // Only a configuration that is an IEditableTextBoxConfiguration with IsSubtitle
                // set gets the subtitle shape, which is built without History.
                if (config is IEditableTextBoxConfiguration editableTextBoxConfiguration && editableTextBoxConfiguration.IsSubtitle)
                {
                    return new SubtitleTextBoxEditableShape(editableTextBoxConfiguration, shapeId, bounds);
                }
                // Any other EditableTextBox request, including one whose configuration fails the
                // cast, lands here and receives the current History value.
                return new TextBoxEditableShape(config as IEditableTextBoxConfiguration, shapeId, bounds, History);
            case ShapeType.BulkTextOverlay:
                return new BulkTextOverlayShape((config as IBulkTextOverlayConfiguration)!, shapeId, bounds, History);
            case ShapeType.TitleSlideTextBox:
                return new TitleSlideTextBoxShape((config as ITitleSlideTextBoxShapeConfiguration)!, shapeId, bounds);
            case ShapeType.Image:
                return new ImageShape(config as IImageConfiguration, shapeId, bounds);
            case ShapeType.Sticker:
                return new StickerShape(config as IStickerConfiguration, shapeId, bounds);
            case ShapeType.Spotlight:
                return new SpotlightShape(config as ISpotlightConfiguration, shapeId, bounds);
            case ShapeType.Angle:
                return new AngleShape(config as ITextOverlayAngleShapeConfiguration, shapeId, bounds);
            case ShapeType.MultiLine:
                return new TextOverlayMultiLineShape(config as ITextOverlayMultiLineShapeConfiguration, shapeId, bounds);
            case ShapeType.Region:
                return new TextOverlayRegionShape(config as IRegionConfiguration, shapeId, bounds);
            // Types without a case, such as a new enum member, throw instead of returning null.
            default:
                throw new System.NotSupportedException();
        }
    }
    /// <summary>
    /// Provide a clone of a given canvas shape
    /// </summary>
    public IResizableShape Clone(IShape other)
    {
        // Cases are tested top to bottom and the first pattern that matches decides the clone;
        // each clone gets a fresh Guid, no bounds, and a new configuration object built from the
        // source's configuration, so editing the clone's style leaves the source untouched.
        switch (other)
        {
            case TextOverlayLineShape line:
                return new TextOverlayLineShape(
                    new LineShapeConfiguration(line.Configuration), System.Guid.NewGuid());
            case ArrowShape arrow:
                return new ArrowShape(new ArrowShapeConfiguration(arrow.Configuration), System.Guid.NewGuid());
            case TextBoxEditableShape textBox:
                // Like Create, the cloned text box receives whatever History holds at this call.
                return new TextBoxEditableShape(new EditableTextBoxShapeConfiguration(textBox.Configuration), System.Guid.NewGuid(), null, History);
            case CircleShape circle:
                return new CircleShape(new DashedCircleShapeConfiguration(circle.Configuration), System.Guid.NewGuid());
            case OutlinedRectangleShape rectangle:
                return new OutlinedRectangleShape(new DashedRectangleShapeConfiguration(rectangle.Configuration), System.Guid.NewGuid());
            case FreeHandDrawShape freehandDraw:
                // IsLive is carried over, so cloning a live drawing yields a live drawing.
                return new FreeHandDrawShape(new FreeHandDrawShapeConfigurationViewModel(freehandDraw.Configuration), freehandDraw.IsLive, System.Guid.NewGuid());
            case ImageShape imageShape:
                return new ImageShape(new ImageShapeConfigurationViewModel(imageShape.Configuration), System.Guid.NewGuid());
            case StickerShape stickerShape:
                return new StickerShape(new StickerShapeConfiguration(stickerShape.Configuration), System.Guid.NewGuid());
            case SpotlightShape spotlightShape:
                return new SpotlightShape(new SpotlightShapeConfiguration(spotlightShape.Configuration), System.Guid.NewGuid());
            case AngleShape angleShape:
                return new AngleShape(new AngleShapeConfiguration(angleShape.Configuration), System.Guid.NewGuid());
            case TextOverlayMultiLineShape multiLineShape:
                return new TextOverlayMultiLineShape(new MultiLineShapeConfiguration(multiLineShape.Configuration), System.Guid.NewGuid());
            case TextOverlayRegionShape regionShape:
                return new TextOverlayRegionShape(new RegionShapeConfiguration(regionShape.Configuration), System.Guid.NewGuid());
            // Shapes matched by no case end here with NotImplementedException.
            default:
                throw new System.NotImplementedException("Shape type unrecognized. Cannot clone");
        }
    }

    /// <summary>
    /// A new configuration of the target type that keeps the border, fill and text colours of the
    /// source.
    /// </summary>
    public IShapeConfiguration CopyConfiguration(ShapeType sourceShapeType, IExtendedShapeConfiguration sourceConfiguration, ShapeType targetType)
    {
        // Starts from the target type's policy-adjusted defaults, then copies four style values
        // only where the target configuration has the matching interface; every other setting
        // keeps the target default. For example, turning a shape with border thickness 0 into an
        // arrow gives the arrow thickness 0 if its configuration carries a border thickness, while
        // its ArrowDirection stays Right.
        var configuration = GetDefaultConfiguration(targetType);
        if (configuration is IShapeConfigurationWithBorder border)
        {
            border.BorderColor = sourceConfiguration.BorderColor;
        }
        if (configuration is IShapeConfigurationWithBorderThickness thickness)
        {
            thickness.BorderThickness = sourceConfiguration.BorderThickness;
        }
        if (configuration is IShapeConfigurationWithFill fill)
        {
            fill.Fill = sourceConfiguration.Fill;
        }
        if (configuration is IShapeTextConfiguration text)
        {
            text.Color = sourceConfiguration.Color;
        }
        return configuration;
    }

    /// <summary>
    /// Builds a full default configuration just to read its fill; a type whose configuration has no
    /// fill interface gets the transparent fallback. With no policies, Spotlight returns white.
    /// </summary>
    public SKColor GetDefaultFillColor(ShapeType type) =>
        (GetDefaultConfiguration(type) as IShapeConfigurationWithFill)?.Fill ?? SynergyThemeV2Defaults.FillColor;

    /// <summary>
    /// Same route for the border colour; with no policies, Spotlight returns transparent and most
    /// other types the fallback border colour.
    /// </summary>
    public SKColor GetDefaultBorderColor(ShapeType type) =>
        (GetDefaultConfiguration(type) as IShapeConfigurationWithBorder)?.BorderColor ?? SynergyThemeV2Defaults.BorderColor;

    /// <summary>
    /// Text colour for types whose configuration is an IShapeTextConfiguration; others fall back to
    /// white.
    /// </summary>
    public SKColor GetDefaultTextColor(ShapeType type) =>
        (GetDefaultConfiguration(type) as IShapeTextConfiguration)?.Color ?? SKColors.White;

    /// <summary>
    /// Builds a fresh configuration on every call, so callers may change the result without
    /// affecting later defaults.
    /// </summary>
    public IShapeConfiguration GetDefaultConfiguration(ShapeType type)
    {
        var configuration = CreateConfiguration(type);
        foreach (var defaultProvider in _defaultConfigPolicies)
        {
            // Each policy receives the type and the same configuration object and changes it in
            // place, in array order.
            defaultProvider.ApplyStyle(type, configuration);
        }
        return configuration;
    }

    public IShapeConfiguration CreateConfiguration(
        ShapeType type)
    {
        ITextOverlayShapeConfiguration configuration;
        // Shared starting values read by most cases below; the sticker, spotlight, bulk text and
        // title slide cases set their own colours instead.
        var borderColor = SynergyThemeV2Defaults.BorderColor;
        var fillColor = SynergyThemeV2Defaults.FillColor;
        // Every case, including the text types, uses this one fill style.
        var fillStyle = FillStyle.Invert;
        switch (type)
        {
            // Arrows start pointing right; like the other graphic shapes they use
            // TimingMode.Pause.
            case ShapeType.Arrow:
                configuration = new ArrowShapeConfiguration()
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    ArrowDirection = ArrowDirection.Right,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.OutlinedRectangle:
                // Rectangle and circle share the same dotted border on top of the common style.
                configuration = new DashedRectangleShapeConfiguration()
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    DashType = StrokeTypes.Dotted,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.Circle:
                configuration = new DashedCircleShapeConfiguration()
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    DashType = StrokeTypes.Dotted,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.Line:
                configuration = new LineShapeConfiguration()
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.Image:
                configuration = new ImageShapeConfigurationViewModel()
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.Sticker:
                // Stickers start with no visible fill and zero border thickness, though a border
                // colour is still set.
                configuration = new StickerShapeConfiguration()
                {
                    Fill = SKColors.Transparent,
                    BorderColor = borderColor,
                    BorderThickness = 0,
                    FillStyle = fillStyle,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.Spotlight:
                // Spotlight reverses the usual scheme: white fill, transparent border, zero
                // thickness.
                configuration = new SpotlightShapeConfiguration()
                {
                    Fill = SKColors.White,
                    BorderColor = SKColors.Transparent,
                    BorderThickness = 0,
                    FillStyle = fillStyle,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.Angle:
                configuration = new AngleShapeConfiguration()
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.FreeHand:
                configuration = new FreeHandDrawShapeConfigurationViewModel()
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    TimingMode = TimingMode.Pause
                };
                break;
            // Live freehand gets the same settings as plain freehand; the live flag is passed to
            // the shape constructor, not stored here.
            case ShapeType.FreeHandLive:
                configuration = new FreeHandDrawShapeConfigurationViewModel()
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.EditableTextBox:
                // Text boxes start empty, with white text centred at the bottom, size 18, wrapping
                // on and the standard duration.
                configuration = new EditableTextBoxShapeConfiguration()
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    Text = "",
                    Color = SKColors.White,
                    HorizontalAlignment = SKTextAlign.Center,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    FamilyName = VariantsViewModel.DefaultFont,
                    FontSize = 18,
                    WrapText = true,
                    DurationTime = TextOverlayShapeConfiguration.DefaultDuration,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.BulkTextOverlay:
                // Bulk text has transparent border and fill, left alignment, size 20, no WrapText
                // setting, and TimingMode.DisplayForFullClip rather than Pause.
                configuration = new BulkTextOverlayShapeConfiguration()
                {
                    BorderColor = SKColors.Transparent,
                    Fill = SKColors.Transparent,
                    FillStyle = fillStyle,
                    BorderThickness = 2,
                    Text = "",
                    Color = SKColors.White,
                    HorizontalAlignment = SKTextAlign.Left,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    FamilyName = VariantsViewModel.DefaultFont,
                    FontSize = 20,
                    DurationTime = TextOverlayShapeConfiguration.DefaultDuration,
                    TimingMode = TimingMode.DisplayForFullClip
                };
                break;
            case ShapeType.TitleSlideTextBox:
                // Title slide text matches the text box layout but with transparent border and
                // fill, stroked text and TimingMode.DisplayForFullClip.
                configuration = new TitleSlideTextBoxShapeConfiguration()
                {
                    BorderColor = SKColors.Transparent,
                    Fill = SKColors.Transparent,
                    FillStyle = fillStyle,
                    BorderThickness = 2,
                    Text = "",
                    Color = SKColors.White,
                    HorizontalAlignment = SKTextAlign.Center,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    FamilyName = VariantsViewModel.DefaultFont,
                    FontSize = 18,
                    WrapText = true,
                    IsStroked = true,
                    DurationTime = TextOverlayShapeConfiguration.DefaultDuration,
                    TimingMode = TimingMode.DisplayForFullClip
                };
                break;
			case ShapeType.MultiLine:
				// Multi-line and region shapes take the common style unchanged.
				configuration = new MultiLineShapeConfiguration
				{
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    TimingMode = TimingMode.Pause
                };
                break;
            case ShapeType.Region:
                configuration = new RegionShapeConfiguration
                {
                    BorderColor = borderColor,
                    Fill = fillColor,
                    FillStyle = fillStyle,
                    BorderThickness = SynergyThemeV2Defaults.BorderThickness,
                    TimingMode = TimingMode.Pause,
                };
                break;
			default:
                // Unsupported types throw before the timing step below is reached.
                throw new System.NotSupportedException();
        }
        // Runs for every supported type once its initializer has set TimingMode, and before any
        // policy is applied in GetDefaultConfiguration.
        configuration.WriteTimingModeToProperties();
        return configuration;
    }   

    /// <summary>
    /// Read only at construction time: reassigning it later does not change the value already
    /// passed to shapes built earlier, and a null here is passed on as null.
    /// </summary>
    public IMultiLevelHistory? History { get; set; }
}
