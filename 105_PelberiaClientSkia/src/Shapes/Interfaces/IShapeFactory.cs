/*
 * Factory for resizable shapes. It creates a shape by type and id, with optional configuration and
 * bounds, or clones an existing shape. It builds default and new configurations, and copies an
 * extended configuration from one shape type to another. It also reports default fill, border and
 * text colors for each type and holds a settable history.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.History;
using System;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeFactory
{
    IResizableShape Create(ShapeType type, Guid shapeId, IShapeConfiguration shapeConfiguration = null, SKRect? bounds = null);
    IResizableShape Clone(IShape source);
    IShapeConfiguration GetDefaultConfiguration(ShapeType type);
    IShapeConfiguration CreateConfiguration(ShapeType type);
    IShapeConfiguration CopyConfiguration(ShapeType sourceShapeType, IExtendedShapeConfiguration sourceConfiguration, ShapeType targetType);

    SKColor GetDefaultFillColor(ShapeType type);
    SKColor GetDefaultBorderColor(ShapeType type);
    SKColor GetDefaultTextColor(ShapeType type);
    IMultiLevelHistory History { get; set; }
}
