/*
 * A shape that carries default settings. It reports IsDefault as true, offers no selectors and no
 * selectable points, and its DrawContent and DrawOutline draw nothing, so it holds a configuration
 * and bounds without painting anything itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes
{
    public class TextOverlayDefaultSettingsShape : ShapeWithBounds<TextOverlayDefaultSettingsShapeConfiguration>
    {
        public override bool IsDefault => true;

        public override IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors { get; } =
            Enumerable.Empty<Tuple<SKPoint, ShapePartHit>>();

        /// <summary>
        /// Each instance gets a fresh Guid, so two default settings shapes never share an id.
        /// </summary>
        public TextOverlayDefaultSettingsShape(TextOverlayDefaultSettingsShapeConfiguration config)
            : base(config, Guid.NewGuid())
        {
        }

        public override IEnumerable<SKPoint> GetSelectablePoints() => Enumerable.Empty<SKPoint>();

        public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
        {
        }

        protected override void DrawOutline(SKCanvas canvas, SKPaint borderPaint, SKRect bounds)
        {
        }
    }
}
