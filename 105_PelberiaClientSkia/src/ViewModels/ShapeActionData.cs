/*
 * Describes one action on a shape: its on/off state, lag and lead times, colour, requester, linked
 * shape and tags. It also holds the child actions it activates or deactivates, forming a tree that
 * GetAllActions flattens with this action first, then each activation subtree, then each
 * deactivation subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.ViewModels;

public class ShapeActionData : BaseShapeActionData
{
    public ushort LagTime { get; }
    public ushort LeadTime { get; }
    public string Color { get; }
    public ActionState State { get; }
    /// <summary>
    /// The only settable property; it stays null until assigned.
    /// </summary>
    public IEnumerable<TagData> Tags { get; set; }
    public string RequesterId { get; }
    public IShape LinkSource { get; }

    /// <summary>
    /// Getter-only but mutable: child actions are added to these lists after construction.
    /// </summary>
    public List<ShapeActionData> Activations { get; } = [];
    public List<ShapeActionData> Deactivations { get; } = [];

    public ShapeActionData(Guid id,
        ActionState state,
        string requesterId,
        ushort lagTime,
        ushort leadTime,
        string color,
        ITypedShape shapeSource, 
        IShape linkSource) : base(id, shapeSource)
    {
        State = state;
        LagTime = lagTime;
        LeadTime = leadTime;
        Color = color;
        RequesterId = requesterId;
        LinkSource = linkSource;
    }

    /// <summary>
    /// This action and, depth first, every action its links activate or deactivate.
    /// </summary>
    public IEnumerable<ShapeActionData> GetAllActions() =>
        new[] { this }.Concat(Activations.Concat(Deactivations).SelectMany(a => a.GetAllActions()));

    public override string ToString()
    {
        // Tags has no default value; an unset Tags is shown as empty.
        return $"State:{State} and Tags:{string.Join(",", (Tags ?? Enumerable.Empty<TagData>()).Select(t=> t.Tag))}";
    }

    public enum ActionState
    {
        /// <summary>
        /// Default is the zero value, so an uninitialised ActionState reads as Default.
        /// </summary>
        Default,
        On,
        Off,
    }
}
