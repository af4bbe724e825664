using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// Represents an arrow shape used in diagrams and visualizations.
/// </summary>
[TextOverlayTypeId("ArrowShapeConfiguration")]
public class ArrowShapeConfiguration : TextOverlayShapeConfiguration, IArrowShapeConfiguration
{
  /// <summary>
  /// The backing field lets RaiseAndSetIfChanged compare the old and new values and send a change
  /// notification only when the direction actually changes.
  /// </summary>
  private ArrowDirection _arrowDirection;

  /// <summary>
  /// Initializes a new instance of the <see cref="ArrowShapeConfiguration" /> class.
  /// </summary>
  public ArrowShapeConfiguration()
  { }

  /// <summary>
  /// Initializes a new instance of the <see cref="ArrowShapeConfiguration" /> class.
  /// </summary>
  /// <param name="other">The object to copy from.</param>
  public ArrowShapeConfiguration(IArrowShapeConfiguration other)
    : base(other)
  {
    // The copy constructor copies the direction straight into the field, so no change notification
    // is sent while the object is being built.
    _arrowDirection = other.ArrowDirection;
  }

  /// <summary>
  /// The arrow direction.
  /// </summary>
  [DataMember]
  public ArrowDirection ArrowDirection
  {
    get => _arrowDirection;
    set => this.RaiseAndSetIfChanged(
        ref _arrowDirection,
        value
    );
  }

  #region ShapeConfigurationWithBorder

  /// <summary>
  /// The explicit interface members route to the inherited properties, so changes made through
  /// IShapeConfigurationWithBorder and the related interfaces go through the same setters as direct
  /// access.
  /// </summary>
  SKColor IShapeConfigurationWithBorder.BorderColor
  {
    get => BorderColor;
    set => BorderColor = value;
  }

  float IShapeConfigurationWithBorder.BorderColorTransparency
  {
    get => BorderColorTransparency;
    set => BorderColorTransparency = value;
  }

  #endregion ShapeConfigurationWithBorder

  #region ShapeConfigurationWithBorderThickness

  ushort IShapeConfigurationWithBorderThickness.BorderThickness
  {
    get => BorderThickness;
    set => BorderThickness = value;
  }

  #endregion ShapeConfigurationWithBorderThickness

  #region ShapeConfigurationWithFill

  float IShapeConfigurationWithFill.FillTransparency
  {
    get => FillTransparency;
    set => FillTransparency = value;
  }

  #endregion ShapeConfigurationWithFill

  #region ShapeConfigurationWithFillStyle

  FillStyle IShapeConfigurationWithFillStyle.FillStyle
  {
    get => FillStyle;
    set => FillStyle = value;
  }

  #endregion ShapeConfigurationWithFillStyle
}
