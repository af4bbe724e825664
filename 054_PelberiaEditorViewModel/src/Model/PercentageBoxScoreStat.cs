namespace Pelberia.Editor.ViewModel.Model;

/// <summary>
/// A percentage column over two tag definitions: the made tags of one node out of the attempt
/// tags of another.
/// </summary>
public class PercentageBoxScoreStat : MultipleTagDefinitionPercentageReportStat
{
    public PercentageBoxScoreStat(string statName, string partNodeId, string sumNodeId)
        : base(statName, [partNodeId], [sumNodeId])
    {
    }
}
