using Pelberia.Baseball.Model.MultiGame.VisualSettings;

namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// The bounds an efficiency chart grades its values by, for one efficiency type (e.g. exchange
/// times 10, 20, 30, 40, 50, 60).
/// </summary>
public sealed class EfficiencyRange
{
    public EfficiencyRange(EfficiencyType type, double[] bounds)
    {
        Type = type;
        Bounds = bounds;
    }

    public EfficiencyType Type { get; }

    public double[] Bounds { get; }
}
