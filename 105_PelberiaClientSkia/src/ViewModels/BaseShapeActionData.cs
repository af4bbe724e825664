/*
 * Abstract base that fixes an action's identifier and its source typed shape at construction.
 */
using System;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.ViewModels;

public abstract class BaseShapeActionData(Guid id, ITypedShape shapeSource)
{
    public Guid Id { get; } = id;
    
    public ITypedShape ShapeSource { get; } = shapeSource;
}
