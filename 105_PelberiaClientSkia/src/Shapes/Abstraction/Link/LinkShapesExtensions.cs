using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes.Abstraction.Link;

/// <summary>
/// Finds the links among the canvas shapes that join two shapes, by the ids of their end shapes.
/// </summary>
public static class LinkShapesExtensions
{
    public static ILinkShape? TryGetActivationLinkBetweenShapes(this IEnumerable<IShape> shapes, string fromId, string toId) =>
        shapes.LinksBetween(LinkType.Activation, fromId, toId).FirstOrDefault();

    public static ILinkShape? TryGetDeactivationLinkBetweenShapes(this IEnumerable<IShape> shapes, string fromId, string toId) =>
        shapes.LinksBetween(LinkType.Deactivation, fromId, toId).FirstOrDefault();

    public static ILinkShape? TryGetExclusiveLinkBetweenShapes(this IEnumerable<IShape> shapes, string fromId, string toId) =>
        shapes.LinksBetween(LinkType.Exclusive, fromId, toId).FirstOrDefault();

    /// <summary>
    /// The links that the new link would lie on: of its type and running the other way between the
    /// same two shapes, where its type allows no mutual link.
    /// </summary>
    public static List<ILinkShape> TryGetOverlappingLinksBetweenShapes(this IEnumerable<IShape> shapes, string fromId, string toId, ILinkShape newLink)
    {
        var configuration = newLink.LinkConfiguration();
        if (configuration == null || configuration.AllowsMutualLinkOfSameType)
        {
            return [];
        }

        return shapes.LinksBetween(configuration.LinkType, toId, fromId).Where(l => l != newLink).ToList();
    }

    /// <summary>
    /// The links of any type that join the two shapes, either way round.
    /// </summary>
    public static IEnumerable<ILinkShape> TryGetLinksBetweenShapes(this IEnumerable<IShape> shapes, string fromId, string toId) =>
        shapes.OfType<ILinkShape>().Where(l =>
            l.LinkConfiguration() is { } c
            && ((c.FromShape?.Id.ToString() == fromId && c.ToShape?.Id.ToString() == toId)
                || (c.FromShape?.Id.ToString() == toId && c.ToShape?.Id.ToString() == fromId)));

    /// <summary>
    /// The deactivation links that start at the shape.
    /// </summary>
    public static IEnumerable<ILinkShape> GetDeactivationLinks(this IEnumerable<IShape> shapes, IShape fromShape) =>
        shapes.OfType<ILinkShape>().Where(l =>
            l.LinkConfiguration() is { LinkType: LinkType.Deactivation } c
            && c.FromShape?.Id == fromShape.Id);

    /// <summary>
    /// Walks the links depth first from the shape: next gives the shape a link leads to from the
    /// current one, or null where the walk does not follow it. True as soon as a reached shape
    /// (not the start) matches; every shape is visited once, so cycles end.
    /// </summary>
    public static bool DepthFirstSearchAny(this ILinkableShape start, Func<ILinkableShape, ILinkShape, ILinkableShape?> next, Func<ILinkableShape, bool> predicate)
    {
        var visited = new HashSet<ILinkableShape> { start };
        var stack = new Stack<ILinkableShape>();
        stack.Push(start);
        while (stack.Count > 0)
        {
            var node = stack.Pop();
            foreach (var link in node.Links.ToList())
            {
                if (next(node, link) is not { } reached || !visited.Add(reached))
                {
                    continue;
                }

                if (predicate(reached))
                {
                    return true;
                }

                stack.Push(reached);
            }
        }

        return false;
    }

    extension(ILinkableShape shape)
    {
        /// <summary>
        /// A shape reached over links counts when it is shown and enabled.
        /// </summary>
        public bool IsValid => shape.IsVisible && shape.IsEnabled;
    }

    private static IEnumerable<ILinkShape> LinksBetween(this IEnumerable<IShape> shapes, LinkType linkType, string fromId, string toId) =>
        shapes.OfType<ILinkShape>().Where(l =>
            l.LinkConfiguration() is { } c
            && c.LinkType == linkType
            && c.FromShape?.Id.ToString() == fromId
            && c.ToShape?.Id.ToString() == toId);
}
