/*
 * Splits shape copy and paste between a clipboard that takes a snapshot of the selection and a
 * client it calls back to duplicate, add, copy or restyle shapes.
 */
using System.Collections;
using ReactiveUI;
using Splat;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.Skia.ViewModels.Telemetry;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public interface IShapesClipboard
{
    bool CanPaste { get; }

    bool CanPasteAppearance { get; }

    /// <summary>
    /// Receives the owning client and the link/node shape pairs together with the selected shapes.
    /// </summary>
    void SetSnapshot(
        IShapeClipboardClient shapeClipboardClient,
        IEnumerable<IShape> selectedShapes,
        List<(IShape LinkShape, IShape NodeShape)> getDuplicatedPairs);

    void PasteShapes(IShapeClipboardClient shapeClipboardClient);

    void PasteAppearance(IShapeClipboardClient shapeClipboardClient);
}

public interface IShapeClipboardClient
{
    /// <summary>
    /// Returns each original paired with its duplicate, so callers can map every source shape to
    /// its copy.
    /// </summary>
    List<(IShape Original, IShape Duplicated)> DoDuplicate(IEnumerable<IShape> shapesToDuplicate);

    void AddDuplicates(IEnumerable<IShape> duplicatedShapes);

    void DoCopyCurrentShape();

    void DoPasteAppearance(IShapeConfiguration sourceConfig);

    bool ContainsShape(IShape shape);
}
