/*
 * Holds the settings of a title-slide text box: the editable text box settings plus a serialized
 * Role, registered under a type id for serialization. New instances are not subtitles, wrap their
 * text and do not shrink it to fit. The explicitly implemented border and fill interface members
 * pass straight through to the base class properties, so reading or writing them through those
 * interfaces works on the same values.
 */
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Interfaces;
using System.Runtime.Serialization;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

[TextOverlayTypeId("TitleSlideTextBoxShapeConfiguration")]
public class TitleSlideTextBoxShapeConfiguration : EditableTextBoxShapeConfiguration, ITitleSlideTextBoxShapeConfiguration
{
    #region Properties

    /// <summary>
    /// Stored as a data member, so the role is saved and restored along with the rest of the
    /// configuration.
    /// </summary>
    [DataMember]
    public TitleSlideTextRole Role { get; set; }

    #endregion

    public TitleSlideTextBoxShapeConfiguration() : base()
    {
        IsSubtitle = false;
        WrapText = true;
        AutoShrinkText = false;
    }

    #region Explicit Implementations

    SkiaSharp.SKColor IShapeConfigurationWithBorder.BorderColor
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
