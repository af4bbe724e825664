/*
 * Immutable drag-selection state: active flag, rectangle, start point and current point.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline;

public record RectangularSelection(bool IsActive, SKRect Rectangle, SKPoint OriginLocation, SKPoint CurrentLocation);
