namespace Pelberia.Client.Skia.Shapes.Abstraction.Link;

/// <summary>
/// A point on a linkable shape where a link end attaches.
/// </summary>
public class LinkConnectionPoint
{
    public LinkConnectionPointPosition Position { get; set; }
}
