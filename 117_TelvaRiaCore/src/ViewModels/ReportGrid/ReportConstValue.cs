namespace TelvaRia.Core.ViewModels.ReportGrid;

/// <summary>
/// Used when main value is by same constant,
/// Example: NbrPoss will always be the same for several rows
/// </summary>
public class ReportConstValue : ReportValue
{
    /// <summary>
    /// The same constant is used as the total, the per-game and the per-100-possession value.
    /// </summary>
    public ReportConstValue(double constValue)
        : base(constValue, constValue, constValue)
    {
    }
}
