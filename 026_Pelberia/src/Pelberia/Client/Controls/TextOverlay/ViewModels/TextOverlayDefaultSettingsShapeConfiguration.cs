/*
 * Gathers the style settings of every text overlay shape kind into one configuration that
 * implements the line, fill, border, circle, arrow, image, sticker, spotlight, angle and
 * multi-line interfaces together. Each setting except Points stores into a backing field through
 * ReactiveUI, which raises a change notification only when the new value differs from the stored
 * one. Bound views therefore refresh only on real changes. Text editing is switched off for this
 * configuration, and the runtime image path is left out of data-contract serialization.
 */
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// Tags the class with a type id string equal to its class name.
/// </summary>
[TextOverlayTypeId("TextOverlayDefaultSettingsShapeConfiguration")]
public class TextOverlayDefaultSettingsShapeConfiguration : EditableTextBoxShapeConfiguration,
    ITextOverlayLineShapeConfiguration,
    IShapeConfigurationWithFillStyle,
    IShapeConfigurationWithFill,
    IShapeConfigurationWithBorder,
    IShapeConfigurationWithBorderThickness,
    ICircleConfiguration,
    IDashedOutlineConfiguration,
    IShapeConfigurationWithControlPoint,
    IOutlinedRectangleConfiguration,
    IArrowShapeConfiguration,
    IImageConfiguration,
    IStickerConfiguration,
    ISpotlightConfiguration,
    ITextOverlayAngleShapeConfiguration,
    ITextOverlayMultiLineShapeConfiguration
{
    /// <summary>
    /// Text in this configuration cannot be edited, whatever the base class allows.
    /// </summary>
    public override bool IsTextEditable => false;

    #region Line

    private LineElementTypes _lineElementType;

    public LineElementTypes LineElementType
    {
        get => _lineElementType;
        set => this.RaiseAndSetIfChanged(ref _lineElementType, value);
    }

    private LineArrowTypes _beginArrowShape;

    public LineArrowTypes BeginArrowShape
    {
        get => _beginArrowShape;
        set => this.RaiseAndSetIfChanged(ref _beginArrowShape, value);
    }

    private LineArrowTypes _endArrowShape;

    public LineArrowTypes EndArrowShape
    {
        get => _endArrowShape;
        set => this.RaiseAndSetIfChanged(ref _endArrowShape, value);
    }

    private SKPoint? _curvePoint;

    public SKPoint? CurvePoint
    {
        get => _curvePoint;
        set => this.RaiseAndSetIfChanged(ref _curvePoint, value);
    }

    private bool _isStraight;

    public bool IsStraight
    {
        get => _isStraight;
        set => this.RaiseAndSetIfChanged(ref _isStraight, value);
    }

    private StrokeTypes _dashType;

    /// <summary>
    /// This property and the image and arrow direction settings below are virtual, so derived
    /// classes can override them.
    /// </summary>
    public virtual StrokeTypes DashType
    {
        get => _dashType;
        set => this.RaiseAndSetIfChanged(ref _dashType, value);
    }

    private string _imagePath;

    public virtual string ImagePath
    {
        get => _imagePath;
        set => this.RaiseAndSetIfChanged(ref _imagePath, value);
    }

    private string _imageRuntimePath;

    /// <summary>
    /// Unlike ImagePath and ImageOriginalFileName, this path is not written to or read from
    /// serialized data, so deserialization does not restore it.
    /// </summary>
    [IgnoreDataMember]
    public virtual string ImageRuntimePath
    {
        get { return _imageRuntimePath; }
        set => this.RaiseAndSetIfChanged(ref _imageRuntimePath, value);
    }

    private string _imageOriginalFileName;

    public virtual string ImageOriginalFileName
    {
        get { return _imageOriginalFileName; }
        set => this.RaiseAndSetIfChanged(ref _imageOriginalFileName, value);
    }

    private ArrowDirection _arrowDirection;

    public virtual ArrowDirection ArrowDirection
    {
        get => _arrowDirection;
        set => this.RaiseAndSetIfChanged(ref _arrowDirection, value);
    }

    private string _svgPath;

    public string SvgPath
    {
        get => _svgPath;
        set => this.RaiseAndSetIfChanged(ref _svgPath, value);
    }

    private StickerTypes _stickerType;

    public StickerTypes StickerType
    {
        get { return _stickerType; }
        set => this.RaiseAndSetIfChanged(ref _stickerType, value);
    }

    private SpotlightTypes _spotlightType;

    public SpotlightTypes SpotlightType
    {
        get { return _spotlightType; }
        set => this.RaiseAndSetIfChanged(ref _spotlightType, value);
    }

    /// <summary>
    /// Points is a plain auto-property. Assigning it or changing its list raises no change
    /// notification, and it stays null until assigned.
    /// </summary>
    public List<SKPoint?> Points { get; set; }

    #endregion Line
}
