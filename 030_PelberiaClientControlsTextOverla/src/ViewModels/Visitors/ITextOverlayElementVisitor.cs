using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Visitors;

/// <summary>
/// Visitor for text overlay elements.
/// </summary>
public interface ITextOverlayElementVisitor
{
    /// <summary>
    /// Visits a text overlay with its canvas information
    /// </summary>
    void Visit(ITextOverlayCanvasInfo shape, object legacyData);

    /// <summary>
    /// Visits a text overlay.
    /// </summary>
    void Visit(IShape shape, object data);

    /// <summary>
    /// Visits a known text overlay data.
    /// </summary>
    void Visit(Guid shapeId,
               ShapeType type,
               IShapeConfiguration shapeConfiguration,
               SkiaSharp.SKRect bounds,
               IDictionary<string, JToken> data);
}
