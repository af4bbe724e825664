using System;
using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes
{
    /// <summary>
    /// The title text box, an editable text box that can be neither deleted nor copied.
    /// </summary>
    public class TitleSlideTextBoxShape : TextBoxEditableShape
    {
        /// <summary>
        /// Title box stays on the slide; delete and copy are both turned off.
        /// </summary>
        public override bool IsDeleteEnabled => false;

        public override bool IsCopyEnabled => false;

        public TitleSlideTextBoxShape(
            ITitleSlideTextBoxShapeConfiguration config, Guid shapeId, SKRect? bounds = null)
            : base(config, shapeId, bounds, null)
        {
        }
    }
}
