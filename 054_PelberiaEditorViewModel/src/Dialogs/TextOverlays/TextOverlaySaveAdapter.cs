/*
 * Presents an overlay's shapes and canvas settings to a text overlay visitor for saving. Accept
 * first visits the adapter itself with the overlay's legacy data. Then, when an overlay is
 * present, it visits each persisted shape with extra data looked up by shape id, skipping
 * defaults-only configurations and live freehand shapes. The canvas size is fixed to the default,
 * and the background color falls back to transparent.
 */
using System.Collections.Generic;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Visitors;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.ViewModel.Services;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays
{
    public class TextOverlaySaveAdapter : 
        ITextOverlayElement,
        ITextOverlayCanvasInfo
    {
        private readonly ClipOverlayInfo _currentOverlay;
        private readonly IList<IShape> _shapes;
        private readonly SKColor _backgroundColor;

        public TextOverlaySaveAdapter(
            ClipOverlayInfo currentOverlay,
            IList<IShape> shapes,
            SKColor? backgroundColor = null)
        {
            _currentOverlay = currentOverlay;
            _shapes = shapes;
            // Without a given color, the background is transparent.
            _backgroundColor = backgroundColor ?? SKColors.Transparent;
        }

        public void Accept(ITextOverlayElementVisitor visitor)
        {
            // Legacy-support hast to go first.
            visitor.Visit(this, _currentOverlay?.LegacyData);
            // With no overlay, only the adapter-level visit above happens, with null legacy data,
            // and no shapes are visited.
            if (_currentOverlay != null)
            {
                foreach (var shape in _shapes)
                {
                    // Do not save configurations for extra settings, they are used to setup defaults, not as actual drawable elements.
                    if (shape.Configuration is BulkTextOverlayShapeConfiguration || shape.Configuration is TextOverlayDefaultSettingsShapeConfiguration)
                    {
                        continue;
                    }
                    
                    // Skip shapes that are marked as live-only (not persisted), e.g. finger annotation freehand items.
                    if (shape is IFreeHandDrawableShape freeHandShape && freeHandShape.IsLive)
                    {
                        continue;
                    }
                    if (shape.Configuration is ITextOverlayShapeConfiguration textConfiguration)
                    {
                        // The timing mode is written into the configuration's properties before
                        // the visit, so the visitor sees the updated properties.
                        textConfiguration.WriteTimingModeToProperties();
                    }
                    // Extra data is matched to the shape by its Id.
                    var extraData = _currentOverlay.GetExtraData(shape.Id);
                    visitor.Visit(shape, extraData);
                }
            }
        }

        /// <summary>
        /// This always reports the default canvas size, whatever shapes were passed in.
        /// </summary>
        public SKSize CanvasMaxPoint => TextOverlayDefaults.CanvasSize;
        public bool ScaleWithVideoPlayer => true;
        public SKColor BackgroundColor => _backgroundColor;
    }
}
