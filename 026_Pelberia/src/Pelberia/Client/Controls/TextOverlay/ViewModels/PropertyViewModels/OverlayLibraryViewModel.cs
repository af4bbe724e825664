/*
 * Defines a property group over ITextOverlayShapeConfiguration that adds no settings of its own.
 * It only passes its observables, history recorder and scheduler to the base class and overrides
 * CanEditDefaultShape.
 */
using System;
using System.Collections.Generic;

using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class OverlayLibraryViewModel : PropertyGroupViewModel<ITextOverlayShapeConfiguration>
    {
        /// <summary>
        /// Fixed at false, as in StickerPropertiesViewModel, whereas SpotlightPropertiesViewModel
        /// returns true.
        /// </summary>
        public override bool CanEditDefaultShape => false;

        public OverlayLibraryViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable,
            TextOverlayCanvasViewModel viewModel,
            IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        { }
    }
}
