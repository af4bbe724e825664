using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

/// <summary>
/// Represents visual appearance data for a text overlay on a drawable canvas shape.
/// </summary>
/// <remarks>Extends ShapeAppearanceData with additional properties specific to text overlays,
/// including arrow direction, dash type, text wrapping, and alignment settings. This class is typically used to
/// configure the display and behavior of text overlays within graphical or drawing applications.</remarks>
public class TextOverlayCanvasShapeAppearanceData : ShapeAppearanceData
{
  /// <summary>
  /// Gets or sets the direction of the arrow used for the configured element.
  /// </summary>
  public ArrowDirection? ArrowDirection { get; set; }

  /// <summary>
  /// Gets or sets the dash pattern type used when stroking lines or outlines.
  /// </summary>
  public StrokeTypes? DashType { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the text automatically shrinks to fit within its bounds.
  /// </summary>
  public bool? AutoShrinkText { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether text wraps to fit within the container.
  /// </summary>
  public bool? WrapText { get; set; }

  /// <summary>
  /// Gets or sets the shape of the arrowhead at the beginning of a line.
  /// </summary>
  public LineArrowTypes? BeginArrowShape { get; set; }

  /// <summary>
  /// Gets or sets the shape of the arrowhead at the end of a line.
  /// </summary>
  public LineArrowTypes? EndArrowShape { get; set; }

  /// <summary>
  /// Gets or sets the line element type associated with this instance.
  /// </summary>
  public LineElementTypes? LineElementType { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the line should be rendered as a straight line segment, ignoring any curve
  /// or arc properties.
  /// </summary>
  public bool? IsStraight { get; set; }

  /// <summary>
  /// Gets or sets the type of spotlight behavior to apply.
  /// </summary>
  public SpotlightTypes? SpotlightType { get; set; }

  /// <inheritdoc />
  public override void SetAndCollectAppearance(IShape shape, IShapeConfiguration sourceConfig)
  {
    // The base class handles the shared appearance first; each typed overload below then adds its
    // own properties, skipping a shape or source that lacks that configuration.
    base.SetAndCollectAppearance(shape, sourceConfig);

    // Each overload saves the shape's current value into this object and then copies the source's
    // value onto the shape, so RestoreAppearance can later put the saved value back.
    SetAndCollectAppearance(shape.ArrowShapeConfiguration(), sourceConfig);
    SetAndCollectAppearance(shape.DashedOutlineConfiguration(), sourceConfig);
    SetAndCollectAppearance(shape.BulkTextOverlayConfiguration(), sourceConfig);
    SetAndCollectAppearance(shape.EditableTextBoxConfiguration(), sourceConfig);
    SetAndCollectAppearance(shape.LineBaseShapeConfiguration(), sourceConfig);
    SetAndCollectAppearance(shape.SpotlightConfiguration(), sourceConfig);
  }

  private void SetAndCollectAppearance(IArrowShapeConfiguration arrowShapeConfiguration, IShapeConfiguration sourceConfig)
  {
    if (arrowShapeConfiguration is null)
      return;

    // The swap happens only when the source has the same kind of configuration; otherwise the
    // shape is left as it is and the saved property stays unchanged.
    if (sourceConfig is not IArrowShapeConfiguration otherShape)
    {
      return;
    }

    // The old value must be read before the assignment on the next line, because the assignment
    // overwrites it.
    ArrowDirection = arrowShapeConfiguration.ArrowDirection;
    arrowShapeConfiguration.ArrowDirection = otherShape.ArrowDirection;
  }

  private void SetAndCollectAppearance(IDashedOutlineConfiguration dashedOutlineConfiguration, IShapeConfiguration sourceConfig)
  {
    if (dashedOutlineConfiguration is null)
      return;

    if (sourceConfig is not IDashedOutlineConfiguration otherShape)
    {
      return;
    }

    DashType = dashedOutlineConfiguration.DashType;
    dashedOutlineConfiguration.DashType = otherShape.DashType;
  }

  private void SetAndCollectAppearance(IBulkTextOverlayConfiguration bulkTextOverlayConfiguration, IShapeConfiguration sourceConfig)
  {
    if (bulkTextOverlayConfiguration is null)
      return;

    if (sourceConfig is not IBulkTextOverlayConfiguration otherShape)
    {
      return;
    }

    // The alignments are stored in properties inherited from the base class, which
    // RestoreAppearance reads back for bulk text overlays.
    HorizontalAlignment = bulkTextOverlayConfiguration.HorizontalAlignment;
    bulkTextOverlayConfiguration.HorizontalAlignment = otherShape.HorizontalAlignment;

    VerticalAlignment = bulkTextOverlayConfiguration.VerticalAlignment;
    bulkTextOverlayConfiguration.VerticalAlignment = otherShape.VerticalAlignment;
  }

  private void SetAndCollectAppearance(IEditableTextBoxConfiguration editableTextBoxConfiguration, IShapeConfiguration sourceConfig)
  {
    if (editableTextBoxConfiguration is null)
      return;

    if (sourceConfig is not IEditableTextBoxConfiguration otherShape)
    {
      return;
    }

    AutoShrinkText = editableTextBoxConfiguration.AutoShrinkText;
    editableTextBoxConfiguration.AutoShrinkText = otherShape.AutoShrinkText;

    WrapText = editableTextBoxConfiguration.WrapText;
    editableTextBoxConfiguration.WrapText = otherShape.WrapText;
  }

  private void SetAndCollectAppearance(ILineBaseShapeConfiguration lineBaseShapeConfiguration, IShapeConfiguration sourceConfig)
  {
    if (lineBaseShapeConfiguration is null)
      return;

    if (sourceConfig is not ILineBaseShapeConfiguration otherShape)
    {
      return;
    }

    BeginArrowShape = lineBaseShapeConfiguration.BeginArrowShape;
    lineBaseShapeConfiguration.BeginArrowShape = otherShape.BeginArrowShape;

    EndArrowShape = lineBaseShapeConfiguration.EndArrowShape;
    lineBaseShapeConfiguration.EndArrowShape = otherShape.EndArrowShape;

    LineElementType = lineBaseShapeConfiguration.LineElementType;
    lineBaseShapeConfiguration.LineElementType = otherShape.LineElementType;

    IsStraight = lineBaseShapeConfiguration.IsStraight;
    lineBaseShapeConfiguration.IsStraight = otherShape.IsStraight;
  }

  private void SetAndCollectAppearance(ISpotlightConfiguration spotlightConfiguration, IShapeConfiguration sourceConfig)
  {
    if (spotlightConfiguration is null)
      return;

    if (sourceConfig is not ISpotlightConfiguration otherShape)
    {
      return;
    }

    SpotlightType = spotlightConfiguration.SpotlightType;
    spotlightConfiguration.SpotlightType = otherShape.SpotlightType;
  }

  /// <inheritdoc />
  public override void RestoreAppearance(IWithShapeConfiguration shape)
  {
    // Values are written back only where something was saved; a null property leaves the shape's
    // current setting alone.
    base.RestoreAppearance(shape);

    RestoreAppearance(shape.ArrowShapeConfiguration());
    RestoreAppearance(shape.DashedOutlineConfiguration());
    RestoreAppearance(shape.BulkTextOverlayConfiguration());
    RestoreAppearance(shape.EditableTextBoxConfiguration());
    RestoreAppearance(shape.LineBaseShapeConfiguration());
    RestoreAppearance(shape.SpotlightConfiguration());
  }

  private void RestoreAppearance(IArrowShapeConfiguration arrowShapeConfiguration)
  {
    if (arrowShapeConfiguration is null)
      return;

    // ArrowDirection stays null until a swap with an arrow source has happened, so shapes that
    // never took on a look are not touched.
    if (ArrowDirection is not null)
    {
      arrowShapeConfiguration.ArrowDirection = ArrowDirection.Value;
    }
  }

  private void RestoreAppearance(IDashedOutlineConfiguration dashedOutlineConfiguration)
  {
    if (dashedOutlineConfiguration is null)
      return;

    if (DashType is not null)
    {
      dashedOutlineConfiguration.DashType = DashType.Value;
    }
  }

  private void RestoreAppearance(IBulkTextOverlayConfiguration bulkTextOverlayConfiguration)
  {
    if (bulkTextOverlayConfiguration is null)
      return;

    if (HorizontalAlignment is not null)
    {
      bulkTextOverlayConfiguration.HorizontalAlignment = HorizontalAlignment.Value;
    }

    if (VerticalAlignment is not null)
    {
      bulkTextOverlayConfiguration.VerticalAlignment = VerticalAlignment.Value;
    }
  }

  private void RestoreAppearance(IEditableTextBoxConfiguration editableTextBoxConfiguration)
  {
    if (editableTextBoxConfiguration is null)
      return;

    if (AutoShrinkText is not null)
    {
      editableTextBoxConfiguration.AutoShrinkText = AutoShrinkText.Value;
    }

    if (WrapText is not null)
    {
      editableTextBoxConfiguration.WrapText = WrapText.Value;
    }
  }

  private void RestoreAppearance(ILineBaseShapeConfiguration lineBaseShapeConfiguration)
  {
    if (lineBaseShapeConfiguration is null)
      return;

    if (BeginArrowShape is not null)
    {
      lineBaseShapeConfiguration.BeginArrowShape = BeginArrowShape.Value;
    }

    if (EndArrowShape is not null)
    {
      lineBaseShapeConfiguration.EndArrowShape = EndArrowShape.Value;
    }

    if (LineElementType is not null)
    {
      lineBaseShapeConfiguration.LineElementType = LineElementType.Value;
    }

    if (IsStraight is not null)
    {
      lineBaseShapeConfiguration.IsStraight = IsStraight.Value;
    }
  }

  private void RestoreAppearance(ISpotlightConfiguration spotlightConfiguration)
  {
    if (spotlightConfiguration is null)
      return;

    if (SpotlightType is not null)
    {
      spotlightConfiguration.SpotlightType = SpotlightType.Value;
    }
  }

  /// <summary>
  /// Collects and appliies appearance properties of <paramref name="sourceConfiguration" /> shape to the given
  /// <paramref name="destinationShape" />.
  /// </summary>
  /// <param name="sourceConfiguration">The source shape to extract appearance properties from.</param>
  /// <param name="destinationShape">The destination shape.</param>
  /// <returns>A new instance of ShapeAppearanceData with the updated appearance of the destination shape.</returns>
  public TextOverlayCanvasShapeAppearanceData CreateMergedWith(IShapeConfiguration sourceConfiguration, IShape destinationShape)
  {
    // The shallow clone carries over the values already saved here, and the copy is then changed
    // in place, so this instance stays unmodified.
    var newShapeAppearanceData = (TextOverlayCanvasShapeAppearanceData)MemberwiseClone();

    // The first pass applies the source's look and saves the destination's own values into the
    // copy.
    newShapeAppearanceData.SetAndCollectAppearance(destinationShape, sourceConfiguration);
    // The second pass uses the destination's configuration, which now holds the source's values,
    // so the copy's saved properties end up with the applied look.
    newShapeAppearanceData.SetAndCollectAppearance(destinationShape, destinationShape.Configuration);

    return newShapeAppearanceData;
  }
}
