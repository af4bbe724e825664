/*
 * Property group over ITextOverlayShapeConfiguration that adds no properties of its own. It passes
 * the selection stream, the new-shape-type stream, the history recorder and the scheduler provider
 * straight to its base.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class AllPropertiesViewModel : PropertyGroupViewModel<ITextOverlayShapeConfiguration>
    {
        public AllPropertiesViewModel(
            IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable,
            IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
        }

        /// <summary>
        /// Returns true whatever the shapes or shape type, so this group never refuses editing
        /// several shapes at once.
        /// </summary>
        protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType)
        {
            return true;
        }
    }
}
