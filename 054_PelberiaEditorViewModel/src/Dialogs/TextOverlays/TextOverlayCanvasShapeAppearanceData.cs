/*
 * Temporarily applies one configuration's appearance to a shape and later puts the shape back.
 * SetAndCollectAppearance lets the base class handle its part first. Then, for each optional
 * configuration the shape exposes (arrow, dashed outline, bulk text overlay, editable text box,
 * line), it saves the shape's current values into the nullable properties here and copies the
 * source's values onto the shape. RestoreAppearance writes the saved values back, so it only has
 * an effect after a collect call on the same instance.
 */
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

public class TextOverlayCanvasShapeAppearanceData : ShapeAppearanceData
{
    /// <summary>
    /// Each nullable property holds the shape's value from before the last collect. It stays null
    /// when the shape lacks the matching configuration or the source does not provide it.
    /// </summary>
    public ArrowDirection? ArrowDirection { get; set; }

    public StrokeTypes? DashType { get; set; }

    public bool? AutoShrinkText { get; set; }

    public bool? WrapText { get; set; }

    public LineArrowTypes? BeginArrowShape { get; set; }

    public LineArrowTypes? EndArrowShape { get; set; }

    public LineElementTypes? LineElementType { get; set; }

    /// <summary>
    /// For each setting the second source provides, a second call on the same instance replaces the
    /// saved values with the shape's values after the first call, so restore then returns to that
    /// intermediate state.
    /// </summary>
    public override void SetAndCollectAppearance(IShape shape, IShapeConfiguration sourceConfig)
    {
        // The base class runs first; the HorizontalAlignment and VerticalAlignment used below are
        // inherited from it.
        base.SetAndCollectAppearance(shape, sourceConfig);

        // Each call picks the private overload by the static type the extension returns. A setting
        // is touched only when the shape has that configuration and the source implements the same
        // interface.
        SetAndCollectAppearance(shape.ArrowShapeConfiguration(), sourceConfig);
        SetAndCollectAppearance(shape.DashedOutlineConfiguration(), sourceConfig);
        SetAndCollectAppearance(shape.BulkTextOverlayConfiguration(), sourceConfig);
        SetAndCollectAppearance(shape.EditableTextBoxConfiguration(), sourceConfig);
        SetAndCollectAppearance(shape.LineBaseShapeConfiguration(), sourceConfig);
    }

    private void SetAndCollectAppearance(IArrowShapeConfiguration arrowShapeConfiguration,
        IShapeConfiguration sourceConfig)
    {
        if (arrowShapeConfiguration == null)
        {
            return;
        }

        // A source without arrow settings leaves both the shape and ArrowDirection unchanged, so
        // restore skips this setting unless an earlier collect filled it.
        if (sourceConfig is not IArrowShapeConfiguration sourceArrowShapeConfiguration)
        {
            return;
        }

        // The old value is saved before it is overwritten; in the reverse order the source's value
        // would be saved and restore would not undo anything.
        ArrowDirection = arrowShapeConfiguration.ArrowDirection;
        arrowShapeConfiguration.ArrowDirection = sourceArrowShapeConfiguration.ArrowDirection;
    }

    private void SetAndCollectAppearance(IDashedOutlineConfiguration dashedOutlineConfiguration,
        IShapeConfiguration sourceConfig)
    {
        if (dashedOutlineConfiguration == null)
        {
            return;
        }

        if (sourceConfig is not IDashedOutlineConfiguration sourceDashedOutlineConfiguration)
        {
            return;
        }

        // Example: the shape has dash type A and the source has B. DashType becomes A and the
        // shape gets B, and RestoreAppearance later sets A again.
        DashType = dashedOutlineConfiguration.DashType;
        dashedOutlineConfiguration.DashType = sourceDashedOutlineConfiguration.DashType;
    }

    private void SetAndCollectAppearance(IBulkTextOverlayConfiguration bulkTextOverlayConfiguration,
        IShapeConfiguration sourceConfig)
    {
        if (bulkTextOverlayConfiguration == null)
        {
            return;
        }

        if (sourceConfig is not IBulkTextOverlayConfiguration sourceBulkTextOverlayConfiguration)
        {
            return;
        }

        // Both alignments are saved and replaced together whenever the source is a bulk text
        // overlay configuration.
        HorizontalAlignment = bulkTextOverlayConfiguration.HorizontalAlignment;
        bulkTextOverlayConfiguration.HorizontalAlignment = sourceBulkTextOverlayConfiguration.HorizontalAlignment;

        VerticalAlignment = bulkTextOverlayConfiguration.VerticalAlignment;
        bulkTextOverlayConfiguration.VerticalAlignment = sourceBulkTextOverlayConfiguration.VerticalAlignment;
    }

    private void SetAndCollectAppearance(IEditableTextBoxConfiguration editableTextBoxConfiguration,
        IShapeConfiguration sourceConfig)
    {
        if (editableTextBoxConfiguration == null)
        {
            return;
        }

        if (sourceConfig is not IEditableTextBoxConfiguration sourceEditableTextBoxConfiguration)
        {
            return;
        }

        // Auto-shrink and wrap are saved only from a shape that has an editable text box and only
        // when the source has one too.
        AutoShrinkText = editableTextBoxConfiguration.AutoShrinkText;
        editableTextBoxConfiguration.AutoShrinkText = sourceEditableTextBoxConfiguration.AutoShrinkText;

        WrapText = editableTextBoxConfiguration.WrapText;
        editableTextBoxConfiguration.WrapText = sourceEditableTextBoxConfiguration.WrapText;
    }

    private void SetAndCollectAppearance(ILineBaseShapeConfiguration lineBaseShapeConfiguration,
        IShapeConfiguration sourceConfig)
    {
        if (lineBaseShapeConfiguration == null)
        {
            return;
        }

        if (sourceConfig is not ILineBaseShapeConfiguration sourceLineBaseShapeConfiguration)
        {
            return;
        }

        // Begin arrow, end arrow and line element type each follow the same save-then-copy order.
        BeginArrowShape = lineBaseShapeConfiguration.BeginArrowShape;
        lineBaseShapeConfiguration.BeginArrowShape = sourceLineBaseShapeConfiguration.BeginArrowShape;

        EndArrowShape = lineBaseShapeConfiguration.EndArrowShape;
        lineBaseShapeConfiguration.EndArrowShape = sourceLineBaseShapeConfiguration.EndArrowShape;

        LineElementType = lineBaseShapeConfiguration.LineElementType;
        lineBaseShapeConfiguration.LineElementType = sourceLineBaseShapeConfiguration.LineElementType;
    }

    public override void RestoreAppearance(IShape shape)
    {
        // Restore uses the same extension lookups in the same order as collect, so a shape that
        // lacks a configuration is skipped here too.
        base.RestoreAppearance(shape);

        RestoreAppearance(shape.ArrowShapeConfiguration());
        RestoreAppearance(shape.DashedOutlineConfiguration());
        RestoreAppearance(shape.BulkTextOverlayConfiguration());
        RestoreAppearance(shape.EditableTextBoxConfiguration());
        RestoreAppearance(shape.LineBaseShapeConfiguration());
    }

    private void RestoreAppearance(IArrowShapeConfiguration arrowShapeConfiguration)
    {
        if (arrowShapeConfiguration == null)
        {
            return;
        }

        // Only settings saved by a collect are written back; a null property leaves the shape's
        // current value in place.
        if (ArrowDirection.HasValue)
        {
            arrowShapeConfiguration.ArrowDirection = ArrowDirection.Value;
        }
    }

    private void RestoreAppearance(IDashedOutlineConfiguration dashedOutlineConfiguration)
    {
        if (dashedOutlineConfiguration == null)
        {
            return;
        }

        if (DashType.HasValue)
        {
            dashedOutlineConfiguration.DashType = DashType.Value;
        }
    }

    private void RestoreAppearance(IBulkTextOverlayConfiguration bulkTextOverlayConfiguration)
    {
        if (bulkTextOverlayConfiguration == null)
        {
            return;
        }

        if (HorizontalAlignment.HasValue)
        {
            bulkTextOverlayConfiguration.HorizontalAlignment = HorizontalAlignment.Value;
        }

        if (VerticalAlignment.HasValue)
        {
            bulkTextOverlayConfiguration.VerticalAlignment = VerticalAlignment.Value;
        }
    }

    private void RestoreAppearance(IEditableTextBoxConfiguration editableTextBoxConfiguration)
    {
        if (editableTextBoxConfiguration == null)
        {
            return;
        }

        if (AutoShrinkText.HasValue)
        {
            editableTextBoxConfiguration.AutoShrinkText = AutoShrinkText.Value;
        }

        if (WrapText.HasValue)
        {
            editableTextBoxConfiguration.WrapText = WrapText.Value;
        }
    }

    private void RestoreAppearance(ILineBaseShapeConfiguration lineBaseShapeConfiguration)
    {
        if (lineBaseShapeConfiguration == null)
        {
            return;
        }

        // Saved values are not cleared after restoring, so calling RestoreAppearance again writes
        // the same values once more.
        if (BeginArrowShape.HasValue)
        {
            lineBaseShapeConfiguration.BeginArrowShape = BeginArrowShape.Value;
        }

        if (EndArrowShape.HasValue)
        {
            lineBaseShapeConfiguration.EndArrowShape = EndArrowShape.Value;
        }

        if (LineElementType.HasValue)
        {
            lineBaseShapeConfiguration.LineElementType = LineElementType.Value;
        }
    }
}
