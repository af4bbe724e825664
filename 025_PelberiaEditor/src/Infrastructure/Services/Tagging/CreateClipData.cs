/*
 * Immutable carrier for clip creation input: tags, button shape, lead, lag, an optional color and
 * an optional requester id, all set once in the constructor. Tags keeps the given enumerable as it
 * is.
 */
using System.Collections.Generic;
using Pelberia.Client.Skia.Primitives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Infrastructure.Services.Tagging;

public class CreateClipData
{
    public IEnumerable<EventTag> Tags { get; }
    public ShapeType ButtonShapeType { get; }
    public double Lead { get; }
    public double Lag { get; }
    public string? Color { get; }
    public string? RequesterId { get; }

    public CreateClipData(
        IEnumerable<EventTag> tags,
        ShapeType buttonShapeType,
        double lead,
        double lag,
        string? color,
        string? requesterId)
    {
        Tags = tags;
        ButtonShapeType = buttonShapeType;
        Lead = lead;
        Lag = lag;
        Color = color;
        RequesterId = requesterId;
    }
}
