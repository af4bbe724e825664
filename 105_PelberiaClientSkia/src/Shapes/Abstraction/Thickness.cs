namespace Pelberia.Client.Skia.Shapes.Abstraction;

/// <summary>
/// The inner padding of a shape, in whole canvas units per side.
/// </summary>
public readonly struct Thickness
{
    public ushort Left { get; }
    public ushort Top { get; }
    public ushort Right { get; }
    public ushort Bottom { get; }

    public Thickness(ushort all) : this(all, all, all, all)
    {
    }

    public Thickness(ushort horizontal, ushort vertical) : this(horizontal, vertical, horizontal, vertical)
    {
    }

    public Thickness(ushort left, ushort top, ushort right, ushort bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }
}
