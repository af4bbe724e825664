/*
 * Holds the settings for a spotlight shape: its spotlight type, plus fill transparency taken from
 * the shared overlay shape settings. The copy constructor copies the base settings and the type.
 */
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction;

namespace Pelberia.Client.Skia.Shapes.ViewModels;

[TextOverlayTypeIdAttribute("SpotlightShapeConfiguration")]
public class SpotlightShapeConfiguration : TextOverlayShapeConfiguration, ISpotlightConfiguration
{
    #region Fields

    /// <summary>
    /// Starts at the default enum value with the parameterless constructor.
    /// </summary>
    private SpotlightTypes _spotlightType;

    #endregion

    #region Constructors

    public SpotlightShapeConfiguration()
    {
    }

    public SpotlightShapeConfiguration(ISpotlightConfiguration other) : base(other)
    {
        _spotlightType = other.SpotlightType;
    }

    #endregion

    #region ISpotlightConfiguration Members

    /// <summary>
    /// Raises a change notification only when the type actually changes.
    /// </summary>
    [DataMember]
    public SpotlightTypes SpotlightType
    {
        get => _spotlightType;
        set => this.RaiseAndSetIfChanged(ref _spotlightType, value);
    }

    #endregion

    /// <summary>
    /// Fill transparency is the only explicit interface member here, and it forwards to the base,
    /// so interface and base reads match.
    /// </summary>
    float IShapeConfigurationWithFill.FillTransparency
    {
        get => base.FillTransparency;
        set => base.FillTransparency = value;
    }
}
