/*
 * Edits the duration in whole seconds and the timing mode of the selected overlay shapes.
 * Durations are rounded for display and clamped to the range 1 to 999 on write. Setting a mode
 * calls back to the canvas through adjustTimingForShape so that shape's timing can be placed
 * again. Editing is allowed only when every selected shape can set a timing mode.
 */
using System.Collections.Generic;

using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class TimingPropertiesViewModel : PropertyGroupViewModel<ITextOverlayShapeConfiguration>
    {
        /// <summary>
        /// This is the lower clamp bound in seconds: a written 0 becomes 1 second.
        /// </summary>
        public const int MinimalDuration = 1;

        /// <summary>
        /// This is the upper clamp bound in seconds: a written 1500 becomes 999 seconds.
        /// </summary>
        public const int MaximalDuration = 999;

        public ConfigPropertyViewModel<int?> Duration { get; }

        public ConfigPropertyViewModel<TimingMode?> Mode { get; }

        /// <param name="adjustTimingForShape">Run on a shape whose timing mode is set here, to place
        /// its timing on the clip again (the canvas starts it at the playhead).</param>
        public TimingPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider, Action<IShape> adjustTimingForShape)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
            // The duration is shown in whole seconds, kept between MinimalDuration and
            // MaximalDuration.
            Duration = CreatePropertyViewModel<int?>(CanEditMultipleShapesProperties,
                shape => shape.TextOverlayConfiguration() is { } c ? (int)Math.Round(c.DurationTime.TotalSeconds) : null,
                (shape, seconds) =>
                {
                    // Only written values are clamped, not read ones: a stored 2.6 seconds reads
                    // as 3, and a stored 0.4 seconds reads as 0.
                    if (seconds.HasValue && shape.TextOverlayConfiguration() is { } c)
                        c.DurationTime = TimeSpan.FromSeconds(Math.Clamp(seconds.Value, MinimalDuration, MaximalDuration));
                },
                configPropertyChangedName: nameof(ITextOverlayShapeConfiguration.DurationTime), description: nameof(Duration));
            Mode = CreatePropertyViewModel<TimingMode?>(CanEditMultipleShapesProperties,
                shape => shape.TextOverlayConfiguration()?.TimingMode,
                (shape, mode) =>
                {
                    if (mode.HasValue && shape.TextOverlayConfiguration() is { } c)
                    {
                        // The mode is stored before the callback runs, so the callback sees the
                        // new mode. A null callback is skipped.
                        c.TimingMode = mode.Value;
                        adjustTimingForShape?.Invoke(shape);
                    }
                },
                configPropertyChangedName: nameof(ITextOverlayShapeConfiguration.TimingMode), description: nameof(Mode));
        }

        /// <summary>
        /// The predicate ignores the new-shape type argument and checks only CanSetTimingMode on
        /// each shape.
        /// </summary>
        protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType) 
            => AllShapesMatch(shapes,
                newShapeType,
                (s, _) => s.CanSetTimingMode());
    }
}
