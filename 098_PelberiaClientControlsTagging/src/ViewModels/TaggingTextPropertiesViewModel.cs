/*
 * Text properties view model for tagging shapes. It behaves exactly like its base class, except
 * that it passes a size function that returns float.MaxValue for both width and height.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public class TaggingTextPropertiesViewModel : TextPropertiesViewModel
    {
        /// <summary>
        /// All four dependencies are passed to the base unchanged. The lambda returns the same
        /// maximal SKSize on every call.
        /// </summary>
        public TaggingTextPropertiesViewModel(
            IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable,
            IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable,
                newShapeTypeObservable,
                historyActionsRecorder,
                schedulerProvider,
                () => new SKSize(float.MaxValue, float.MaxValue))
        {
        }
    }
}
