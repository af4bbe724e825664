/*
 * Holds the settings for a region outlined by a list of optional points, with a dash style, on top
 * of the shared overlay shape settings. The copy constructor gives each copy its own list. Fill
 * and border members are explicit interface members backed by the base class, so shared values
 * keep a single store.
 */
using System.Collections.Generic;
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

[TextOverlayTypeIdAttribute("RegionShapeConfiguration")]
public class RegionShapeConfiguration : TextOverlayShapeConfiguration, IRegionConfiguration
{
    #region Fields

    /// <summary>
    /// Starts at the default enum value with the parameterless constructor.
    /// </summary>
    private StrokeTypes _dashType;
    /// <summary>
    /// Null after the parameterless constructor; callers must set a list before adding points.
    /// </summary>
    private List<SKPoint?> _points;

    #endregion

    #region Constructors

    public RegionShapeConfiguration()
    {
    }

    /// <summary>
    /// The points list is copied from the source, so editing the items of one leaves the other
    /// unchanged.
    /// </summary>
    public RegionShapeConfiguration(IRegionConfiguration other) : base(other)
    {
        _dashType = other.DashType;
        // A null source list stays null rather than becoming an empty list. The items are nullable
        // SKPoint structs, so the new list holds its own values.
        _points = other.Points == null ? null : new List<SKPoint?>(other.Points);
    }

    #endregion

    #region Public and private methods

    #region IRegionConfiguration Members

    [DataMember]
    public StrokeTypes DashType
    {
        get => _dashType;
        set => this.RaiseAndSetIfChanged(ref _dashType, value);
    }

    /// <summary>
    /// The change check compares list references, so adding or editing items in the current list
    /// raises no notification; only assigning a different list does.
    /// </summary>
    [DataMember]
    public List<SKPoint?> Points
    {
        get => _points;
        set => this.RaiseAndSetIfChanged(ref _points, value);
    }

    /// <summary>
    /// Fill and border members only forward to the base, so values written through the interface go
    /// to the shared base storage.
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
