namespace Pelberia.Baseball.Model.MultiGame.VisualSettings;

/// <summary>
/// A named set of value ranges a chart colours and sizes its zones by, e.g. "10, 20, 50, 75, 100".
/// </summary>
public sealed class RangeSet
{
    public RangeSet(Range<int>[] ranges, string name)
    {
        ArgumentNullException.ThrowIfNull(ranges);
        Ranges = ranges;
        Name = name;
    }

    public Range<int>[] Ranges { get; }

    public string Name { get; }

    public override string ToString() => Name;
}
