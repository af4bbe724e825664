using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelberia.Client.Reporting.Generating;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Model;

/// <summary>
/// One column of a report row: which tags it counts, the count, and how its cell is drawn. A zero
/// count shows as an empty cell unless DisplayEmptyValue is set.
/// </summary>
public abstract class ReportStat
{
    protected ReportStat(string statName)
    {
        StatName = statName;
    }

    public string StatName { get; }

    public decimal Count { get; set; }

    public List<EventTag> Tags { get; } = [];

    public ReportCellBorderStyle CellBorderStyle { get; set; } = ReportCellBorderStyle.NoBorders;

    public ReportCellHorizontalAlignment CellHorizontalContentAlignment { get; set; } = ReportCellHorizontalAlignment.Center;

    public float CellWidth { get; set; } = 1f;

    public virtual bool DisplayEmptyValue { get; set; }

    /// <summary>Whether the team rows (team only, totals) show a zero instead of an empty cell.</summary>
    public virtual bool DisplayEmptyValueInTeamRow => false;

    public abstract bool IncludesTag(EventTag tag);

    public virtual void AddTag(EventTag matchingTag)
    {
        Tags.Add(matchingTag);
        Count++;
    }

    public virtual string GetFormattedCount()
    {
        if (!DisplayEmptyValue && Count == 0)
        {
            return "";
        }

        return Count.ToString("0.##", CultureInfo.CurrentCulture);
    }

    public TableDataCell HeaderCell => new(StatName, CellHorizontalContentAlignment, CellBorderStyle, CellWidth);

    public TableDataCell ValueCell => new(GetFormattedCount(), CellHorizontalContentAlignment, CellBorderStyle, CellWidth);
}

/// <summary>Counts the tags of one tag definition (node).</summary>
public class TagDefinitionReportStat : ReportStat
{
    private readonly string _nodeId;

    public TagDefinitionReportStat(string statName, string nodeId, ReportCellBorderStyle? borderStyle = null) : base(statName)
    {
        _nodeId = nodeId;
        if (borderStyle.HasValue)
        {
            CellBorderStyle = borderStyle.Value;
        }
    }

    public override bool IncludesTag(EventTag tag) => tag.NodeId == _nodeId;
}

/// <summary>Counts the tags of any of several tag definitions.</summary>
public class MultipleTagDefinitionReportStat : ReportStat
{
    private readonly string[] _nodeIds;

    public MultipleTagDefinitionReportStat(string statName, params string[] nodeIds) : base(statName)
    {
        _nodeIds = nodeIds;
    }

    public override bool IncludesTag(EventTag tag) => _nodeIds.Contains(tag.NodeId);
}
