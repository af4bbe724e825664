/*
 * Canvas-level values a text overlay hands to a visitor: maximum canvas size, background color and
 * the obsolete scaling flag.
 */
using System;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Visitors;

public interface ITextOverlayCanvasInfo
{
    SKSize CanvasMaxPoint { get; }

    [Obsolete("Scaling outside of the player is no longer supported. Assume this option is always true.")]
    bool ScaleWithVideoPlayer { get; }

    SKColor BackgroundColor { get; }
}
