/*
 * Restricts a property group to shapes whose Configuration is of type T. Flushing copies the
 * values of every property from a set of source shapes into a target shape. The copy is skipped
 * when the target's configuration is not T or, through FlushIfEditable, when the group is not
 * editable. IsDirtyTo asks each property whether the target differs from the other shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;

public abstract class PropertyGroupViewModel<T> : BasePropertyGroupViewModel
{
    protected PropertyGroupViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable, IObservable<ShapeType> newShapeTypeObservable,
        IHistoryActionsRecorder historyActionsRecorder, ISchedulerProvider schedulerProvider)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    { }

    /// <summary>
    /// With no predicate, a selection matches when every shape's configuration is T, under the base
    /// class's default, single-shape and new-type rules.
    /// </summary>
    protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType) =>
        AllShapesMatch(shapes, newShapeType, null);

    public override void FlushIfEditable(IShape shape, IEnumerable<IShape> fromShapes)
    {
        if (!IsEditable)
            return;

        Flush(shape, fromShapes);
    }

    public override void Flush(IShape toShape, IEnumerable<IShape> fromShapes)
    {
        // A target of another configuration type is left unchanged.
        if (toShape.Configuration is not T)
            return;

        Properties.ForEach(p => p.Flush(toShape, fromShapes));
    }

    /// <summary>
    /// This is false for a shape of another configuration type, and otherwise true as soon as any
    /// property reports a difference.
    /// </summary>
    public override bool IsDirtyTo(IShape thisShape, IEnumerable<IShape> otherShapes) =>
        thisShape.Configuration is T && Properties.Any(p => p.IsDirtyTo(thisShape, otherShapes));

    /// <summary>
    /// Fixes the shape type to IShape, so only the configuration type T and the optional predicate
    /// narrow the match.
    /// </summary>
    protected bool AllShapesMatch(IEnumerable<IShape>? shapes, ShapeType newShapeType, Func<IShape, T, bool>? predicate = null,
        bool? onlyNonDefault = null, bool? onlyIfSingle = null, IEnumerable<ShapeType>? validNewShapeTypes = null) =>
        AllShapesMatch<IShape, T>(shapes, newShapeType, predicate, onlyNonDefault, onlyIfSingle, validNewShapeTypes);
}
