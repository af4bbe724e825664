/*
 * Holds a single property group for the shape type. It builds a ShapeTypeConfigPropertyViewModel
 * from the same selection stream, shape-type stream, history recorder and scheduler that the group
 * gets.
 */
using System;
using System.Collections.Generic;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class ShapeTypePropertyGroupViewModel : PropertyGroupViewModel<ITextBoxConfiguration>
{
    public ShapeTypeConfigPropertyViewModel ShapeType { get; }

    public ShapeTypePropertyGroupViewModel(
        IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable,
        IList<IShape> allShapes,
        IHistoryActionsRecorder historyActionsRecorder,
        ITaggingShapeFactory shapeFactory,
        ISchedulerProvider schedulerProvider, 
        Action<IShape> updateShapeConfigByCanvas
    ) : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        // "ShapeType" is passed as the description, and the shape list, factory and canvas
        // callback go only to this property.
        ShapeType = new ShapeTypeConfigPropertyViewModel(historyActionsRecorder, allShapes, selectedShapesObservable, newShapeTypeObservable, shapeFactory, schedulerProvider, updateShapeConfigByCanvas, "ShapeType");
        // InitProperty registers the property with the group.
        InitProperty(ShapeType);
    }
}
