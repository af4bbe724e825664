/*
 * Edits the spotlight type of the selected shapes through their ISpotlightConfiguration, and
 * offers a fixed list of the two available types. The single property reads null for shapes
 * without a spotlight configuration and writes nothing for them or for a null value.
 */
using System;
using System.Collections.Generic;

using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class SpotlightPropertiesViewModel : PropertyGroupViewModel<ISpotlightConfiguration>
    {
        protected override IEnumerable<ShapeType> ValidNewShapeTypes => new[] { ShapeType.Spotlight };

        /// <summary>
        /// Static and created once, so every instance shares the same two-element list, in the
        /// order Circle then Cone.
        /// </summary>
        public static IEnumerable<SpotlightTypes> AllSpotlightTypes { get; } = new[]
        {
            SpotlightTypes.Circle,
            SpotlightTypes.Cone
        };

        public ConfigPropertyViewModel<SpotlightTypes?> SpotlightType { get; }

        public SpotlightPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
            // The getter returns null for a shape whose configuration is not a spotlight
            // configuration, so such a shape yields null rather than a type.
            SpotlightType = CreatePropertyViewModel<SpotlightTypes?>(CanEditMultipleShapesProperties,
                shape => shape.Configuration is ISpotlightConfiguration c ? c.SpotlightType : null,
                (shape, value) =>
                {
                    if (value.HasValue && shape.Configuration is ISpotlightConfiguration c)
                        c.SpotlightType = value.Value;
                },
                shouldRefresh: true, propertyName: nameof(SpotlightType));
        }

        /// <summary>
        /// Unlike the sticker and overlay library groups, this group returns true here.
        /// </summary>
        public override bool CanEditDefaultShape => true;
    }
}
