/*
 * Holds the settings for an angle shape, whose only stored geometry is an optional curve point.
 * The line-style members it must expose are fixed: always a normal, straight line with no arrows,
 * and their setters drop the value. Border color, transparency and thickness are explicit
 * interface members backed by the base class, so all shapes share one store for them.
 */
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.ViewModels;

[TextOverlayTypeIdAttribute("AngleShapeConfiguration")]
public class AngleShapeConfiguration : TextOverlayShapeConfiguration, ITextOverlayAngleShapeConfiguration
{
    #region Fields

    /// <summary>
    /// Null means no curve point has been placed.
    /// </summary>
    private SKPoint? _curvePoint;

    #endregion

    #region Constructors

    public AngleShapeConfiguration()
    {
    }

    /// <summary>
    /// Copies the base settings, then only the curve point, since every other line member here is
    /// fixed.
    /// </summary>
    public AngleShapeConfiguration(ITextOverlayAngleShapeConfiguration other) : base(other)
    {
        _curvePoint = other.CurvePoint;
    }

    #endregion

    #region Public and private methods

    #region ITextOverlayAngleShapeConfiguration Members

    /// <summary>
    /// CurvePoint is the only member of this class marked for serialization, and it raises a change
    /// notification only when the new value differs.
    /// </summary>
    [DataMember]
    public SKPoint? CurvePoint
    {
        get => _curvePoint;
        set => this.RaiseAndSetIfChanged(ref _curvePoint, value);
    }

    /// <summary>
    /// Each fixed member's getter returns a constant and its setter discards the value without a
    /// notification, so copying settings from a line or binding an editor to these members cannot
    /// change an angle.
    /// </summary>
    public LineElementTypes LineElementType
    {
        get => LineElementTypes.NormalLine;
        set => _ = value;
    }

    public LineArrowTypes BeginArrowShape
    {
        get => LineArrowTypes.None;
        set => _ = value;
    }

    public LineArrowTypes EndArrowShape
    {
        get => LineArrowTypes.None;
        set => _ = value;
    }

    public bool IsStraight
    {
        get => true;
        set => _ = value;
    }

    /// <summary>
    /// The border members are implemented explicitly and forward to the base, so reading through
    /// the interface or the base returns the same value.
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

    #endregion

    #endregion
}
