/*
 * Holds the settings for a dashed rectangle: dash style, corner radius and an optional control
 * point, added to the shared overlay shape settings. Each setter goes through
 * RaiseAndSetIfChanged, so only real changes raise notifications. Border and fill members are
 * explicit interface members that forward to the base class, keeping one store for values all
 * shapes share.
 */
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.ViewModels;

[TextOverlayTypeIdAttribute("DashedRectangleShapeConfiguration")]
public class DashedRectangleShapeConfiguration : TextOverlayShapeConfiguration,
                                                 IOutlinedRectangleConfiguration
{
    #region Fields

    /// <summary>
    /// Starts at the default enum value when the parameterless constructor is used.
    /// </summary>
    private StrokeTypes _dashType;
    /// <summary>
    /// Zero by default; it stays zero after copying from any source that is not this same class.
    /// </summary>
    private short _cornerRadius;
    /// <summary>
    /// Null when no control point has been set.
    /// </summary>
    private SKPoint? _controlPoint;

    #endregion

    #region Constructors

    public DashedRectangleShapeConfiguration()
    {
    }

    /// <summary>
    /// The dash type, corner radius and control point are copied.
    /// </summary>
    public DashedRectangleShapeConfiguration(IOutlinedRectangleConfiguration other) : base(other)
    {
        _dashType = other.DashType;
        // Corner radius is read through the concrete type, so it is taken only when the source is
        // this class. For example, copying from another IOutlinedRectangleConfiguration
        // implementation leaves the radius at 0, while dash type and control point are still
        // copied.
        if (other is DashedRectangleShapeConfiguration rectangle)
            _cornerRadius = rectangle.CornerRadius;
        _controlPoint = other.ControlPoint;
    }

    #endregion

    #region IOutlinedRectangleConfiguration Members

    [DataMember]
    public StrokeTypes DashType
    {
        get => _dashType;
        set => this.RaiseAndSetIfChanged(ref _dashType, value);
    }

    /// <summary>
    /// A short radius; a change raises a notification only when the new value differs.
    /// </summary>
    [DataMember]
    public short CornerRadius
    {
        get => _cornerRadius;
        set => this.RaiseAndSetIfChanged(ref _cornerRadius, value);
    }

    [DataMember]
    public SKPoint? ControlPoint
    {
        get => _controlPoint;
        set => this.RaiseAndSetIfChanged(ref _controlPoint, value);
    }

    /// <summary>
    /// The border members only forward to the base, so interface and base reads return the same
    /// value.
    /// </summary>
    SKColor IShapeConfigurationWithBorder.BorderColor
    {
        get => base.BorderColor;
        set => base.BorderColor = value;
    }

    float IShapeConfigurationWithBorder.BorderColorTransparency
    {
        get => base.BorderColorTransparency;
        set => base.BorderColorTransparency = value;
    }

    ushort IShapeConfigurationWithBorderThickness.BorderThickness
    {
        get => base.BorderThickness;
        set => base.BorderThickness = value;
    }

    /// <summary>
    /// Fill members also forward to the base, so fill edits made through the interface land in
    /// shared base storage.
    /// </summary>
    float IShapeConfigurationWithFill.FillTransparency
    {
        get => base.FillTransparency;
        set => base.FillTransparency = value;
    }

    FillStyle IShapeConfigurationWithFillStyle.FillStyle
    {
        get => base.FillStyle;
        set => base.FillStyle = value;
    }

    #endregion
}
