/*
 * Holds the settings for a sticker: its sticker type and an SVG path string, on top of the shared
 * overlay shape settings. The copy constructor copies the base settings and both values. Border
 * color and border transparency are explicit interface members that forward to the base class, so
 * all shapes share one store for them.
 */
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.ViewModels;

[TextOverlayTypeIdAttribute("StickerShapeConfiguration")]
public class StickerShapeConfiguration : TextOverlayShapeConfiguration, IStickerConfiguration
{
    #region Fields

    /// <summary>
    /// Starts at the default enum value with the parameterless constructor.
    /// </summary>
    private StickerTypes _stickerType;
    /// <summary>
    /// Null until it is set or copied; the copy constructor copies the source's value as it is,
    /// null included.
    /// </summary>
    private string _svgPath;

    #endregion

    #region Constructors

    public StickerShapeConfiguration()
    {
    }

    public StickerShapeConfiguration(IStickerConfiguration other) : base(other)
    {
        _stickerType = other.StickerType;
        _svgPath = other.SvgPath;
    }

    #endregion

    #region Public and private methods

    #region IStickerConfiguration Members

    [DataMember]
    public StickerTypes StickerType
    {
        get => _stickerType;
        set => this.RaiseAndSetIfChanged(ref _stickerType, value);
    }

    /// <summary>
    /// Raises a change notification only when the new string differs by value from the stored one.
    /// </summary>
    [DataMember]
    public string SvgPath
    {
        get => _svgPath;
        set => this.RaiseAndSetIfChanged(ref _svgPath, value);
    }

    /// <summary>
    /// Border color and its transparency forward to the base, so values written through the
    /// interface go to the shared base storage.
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

    #endregion

    #endregion
}
