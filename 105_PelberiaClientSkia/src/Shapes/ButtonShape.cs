/*
 * Defines a button shape whose look and behaviour come from a ButtonShapeState built in SetState.
 * Drawing, border rounding, padding and requestor id are all forwarded to that state. The button
 * adds fill opacity rules for preview and disabled modes, a fixed drop shadow, a 20 by 20 minimum
 * size, and empty link and connection point collections for linking. Text colour is chosen for
 * contrast against the fill, or against the canvas when the fill is fully transparent.
 */
using System;
using System.Collections.ObjectModel;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Skia.Shapes
{
    [System.Diagnostics.DebuggerDisplay("{ShapeType}:{Configuration?.Text}")]
    public class ButtonShape
        : ShapeWithImage<IExtendedShapeConfiguration>, 
            IShapeWithParent, IShapeWithAdaptiveTextColor, ILinkableShape, IActivationLinkableShape, IDeactivationTargetableShape
    {
        /// <summary>
        /// Preview takes precedence: a previewed button is drawn at 0.7 even when disabled.
        /// Otherwise a disabled button uses 0.55 and an enabled one uses the base opacity.
        /// </summary>
        protected override double CurrentStateFillOpacity
        {
            get
            {
                if (IsPreview == false)
                {
                    if (IsEnabled == false)
                    {
                        return 0.55;
                    }
                    return base.CurrentStateFillOpacity;
                }

                return 0.7;
            }
        }

        public override SKSize MinSize => new SKSize(20, 20);

        public override Shadow FillShadow => _shadow;

        private readonly Shadow _shadow = new Shadow(new SKPoint(2, 2), new SKPoint(4, 4), new SKColor(0, 0, 0, 70));

        public ButtonShape(IExtendedShapeConfiguration config, Guid id, ShapeType type, SKRect? bounds = null) : base(config, id, type)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            
            // A null bounds argument keeps the bounds the base constructor left in place.
            Bounds = bounds ?? Bounds;
            
            ShapeType = type;
            
            ConnectionPoints = new ObservableCollection<LinkConnectionPoint>();
            Links = new ObservableCollection<ILinkShape>();
        }

        public ObservableCollection<LinkConnectionPoint> ConnectionPoints { get; }
        
        public ObservableCollection<ILinkShape> Links { get; }

        /// <summary>
        /// Depends on the runtime type of Configuration, so UpdateConfiguration can switch linking
        /// on or off.
        /// </summary>
        public bool IsLinkingEnabled => Configuration is ILinkableShapeConfiguration;

        public IShape? Parent { get; set; }

        public void UpdateConfiguration(IExtendedShapeConfiguration newConfiguration)
        {
            Configuration = newConfiguration ?? throw new ArgumentNullException(nameof(newConfiguration));
        }
        
        public override float BorderRounding => State.BorderRounding;

        public override Abstraction.Thickness Padding => State.Padding;

        public string? CurrentRequestorId => State.CurrentRequestorId;

        public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
        {
            base.DrawContent(canvas, paint, isEditing);

            // Runs after the base content, so the state draws on top of it.
            State.DrawContent(canvas, paint, isEditing);
        }

        protected override void OnDrawingBackground(SKPath backgroundPath)
        {            
            base.OnDrawingBackground(backgroundPath);
            
            // Runs after the base background handling, so the state sees the same background path.
            State.OnDrawingBackground(backgroundPath);
        }
        
        public SKColor? GetTextColorAdaptedToFill(SKColor canvasBackgroundColor, SKColor textColorOption1, SKColor textColorOption2)
        {
            // Only a fully transparent fill (alpha 0) falls back to the canvas colour. A half
            // transparent fill with alpha 128 is still judged by its own colour.
            var fillColor = Configuration.Fill.Alpha == 0 ? canvasBackgroundColor : Configuration.Fill;

            return fillColor.ChooseBestContrastColor(textColorOption1, textColorOption2);
        }

        public SKColor? GetTextColorAdaptedToOutline(SKColor canvasBackgroundColor, SKColor textColorOption1, SKColor textColorOption2)
        {
            return null;
        }

        protected override void SetState(ShapeType type)
        {
            State = new ButtonShapeState(this);
        }
    }
}
