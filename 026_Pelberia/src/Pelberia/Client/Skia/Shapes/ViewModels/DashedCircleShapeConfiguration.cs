/*
 * Holds the settings for a dashed circle: a stroke dash style and an optional control point, on
 * top of the shared overlay shape settings. Changes go through RaiseAndSetIfChanged, so bindings
 * are told of each real change. Border and fill members are explicit interface members backed by
 * the base class, which keeps one store for values shared by all shapes.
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

[TextOverlayTypeIdAttribute("DashedCircleShapeConfiguration")]
public class DashedCircleShapeConfiguration : TextOverlayShapeConfiguration, ICircleConfiguration
{
    #region Fields

    /// <summary>
    /// Starts at the default enum value when the parameterless constructor is used.
    /// </summary>
    private StrokeTypes _dashType;
    /// <summary>
    /// Null when no control point has been set, which is also the state after the parameterless
    /// constructor.
    /// </summary>
    private SKPoint? _controlPoint;

    #endregion

    #region Constructors

    public DashedCircleShapeConfiguration()
    {
    }

    /// <summary>
    /// The control point is copied along with the dash style, so a copy keeps the source geometry.
    /// </summary>
    public DashedCircleShapeConfiguration(ICircleConfiguration other) : base(other)
    {
        _dashType = other.DashType;
        _controlPoint = other.ControlPoint;
    }

    #endregion

    #region ICircleConfiguration Members

    /// <summary>
    /// Raises a change notification only when the dash style actually differs from the stored one.
    /// </summary>
    [DataMember]
    public StrokeTypes DashType
    {
        get => _dashType;
        set => this.RaiseAndSetIfChanged(ref _dashType, value);
    }

    [DataMember]
    public SKPoint? ControlPoint
    {
        get => _controlPoint;
        set => this.RaiseAndSetIfChanged(ref _controlPoint, value);
    }

    /// <summary>
    /// These explicit members only forward to the base, so a value written through the interface is
    /// the same value the base class reads.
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
    /// Fill transparency and fill style also forward to the base, so fill changes made through the
    /// interface reach the shared base storage.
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
