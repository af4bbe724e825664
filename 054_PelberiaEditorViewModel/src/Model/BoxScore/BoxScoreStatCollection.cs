/*
 * Defines basketball box-score columns as report stats keyed by hard-coded tag definition ids,
 * plus a shared base class for percentage columns. Most columns only pass a column name, one or
 * more ids and optional border styles to library stat types. The effective field-goal stat instead
 * filters tags itself, keeps them in Tags and recomputes its percentage after each AddTag.
 * PercentageBaseBoxScoreStat holds the attempt count as Denominator and turns Count into cell text
 * that is blank, truncated to a whole number or shown with one decimal.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Reporting.Generating;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Model.BoxScore;

internal class Basketball3PTBoxScoreStat : MergedReportStat
{
    public Basketball3PTBoxScoreStat() : base("3PT", new TagDefinitionReportStat("3PM", "5e456a24cdfb44a81c4b2c42"),
        new TagDefinitionReportStat("3PA", "5e456a24cdfb44a81c4b2c40"))
    {
    }
}

internal class BasketballASTBoxScoreStat : TagDefinitionReportStat
{
    public BasketballASTBoxScoreStat() : base("AST", "5e456a24cdfb44a81c4b2c49")
    {
    }
}

internal class BasketballBLKBoxScoreStat : TagDefinitionReportStat
{
    public BasketballBLKBoxScoreStat() : base("BLK", "5e456a24cdfb44a81c4b2c4c")
    {
    }
}

public class BasketballEFGPercentageBoxScoreStat : PercentageBaseBoxScoreStat
{
    /// <summary>
    /// Every id that RefreshCount reads must be in this set, because IncludesTag admits only these
    /// ids; an id added to the formula but not to this set is never counted.
    /// </summary>
    private HashSet<string> _allUsedDefinitionsIds = new HashSet<string>(new[]
    {
        "5ecb5f5ad919606ed140dd3d", "5e456a24cdfb44a81c4b2c42", "5ed1a39775f718522ec270f6",
        "5e456a24cdfb44a81c4b2c40"
    });

    /// <summary>
    /// Attempt ids: each tag carrying one of these adds one to Denominator.
    /// </summary>
    private HashSet<string> _denominatorNodeIds = new HashSet<string>()
    {
        "5ed1a39775f718522ec270f6",
        "5e456a24cdfb44a81c4b2c40"
    };

    public BasketballEFGPercentageBoxScoreStat() : base("EFG%")
    {
        // Adds the right border to the left border set by the base constructor, so the cell has
        // both.
        CellBorderStyle |= ReportCellBorderStyle.RightBorder;
    }

    public override bool IncludesTag(EventTag tag)
    {
        return _allUsedDefinitionsIds.Contains(tag.NodeId);
    }

    public override void AddTag(EventTag matchingTag)
    {
        Tags.Add(matchingTag);
        // Recounts from the whole Tags list on every add rather than adjusting running totals.
        RefreshCount();
    }

    public void RefreshCount()
    {
        Denominator = Tags.Count(t => _denominatorNodeIds.Contains(t.NodeId));
        // With no attempts Count is forced to zero, which also avoids dividing by zero below.
        if (Denominator == 0)
        {
            Count = 0m;
            return;
        }

        // Tags with either made-shot id count once each; tags with the id ending c42 then add a
        // further half each on the next line.
        double numerator = Tags.Count(t => t.NodeId == "5ecb5f5ad919606ed140dd3d" || t.NodeId == "5e456a24cdfb44a81c4b2c42");
        numerator += 0.5 * Tags.Count(t => t.NodeId == "5e456a24cdfb44a81c4b2c42");

        // Example: 10 attempt tags, 5 tags ending 4b1 and 2 ending c42 give a numerator of 5 + 2 +
        // 1 = 8 and a Count of 8 / 10 * 100 = 80.
        Count = (decimal) numerator / Denominator * 100;
    }
}

internal class BasketballFGBoxScoreStat : MergedReportStat
{
    public BasketballFGBoxScoreStat() : base("FG",
        new MultipleTagDefinitionReportStat("FGM", "5e456a24cdfb44a81c4b2c42", "5ecb5f5ad919606ed140dd3d"),
        new MultipleTagDefinitionReportStat("FGA", "5e456a24cdfb44a81c4b2c40", "5ed1a39775f718522ec270f6"))
    {
    }
}

internal class BasketballFTBoxScoreStat : MergedReportStat
{
    public BasketballFTBoxScoreStat() : base("FT", new TagDefinitionReportStat("FTM", "5e456a24cdfb44a81c4b2c45"),
        new TagDefinitionReportStat("FTA", "5e456a24cdfb44a81c4b2c43"))
    {
    }
}

internal class BasketballORBoxScoreStat : MergedReportStat
{
    public BasketballORBoxScoreStat() : base("O-R", new TagDefinitionReportStat("ORB", "5ebba0a3cdef3e9afaa57034"),
        new TagDefinitionReportStat("DRB", "5e456a24cdfb44a81c4b2c48"))
    {
    }

    public override bool DisplayEmptyValueInTeamRow => true;
}

internal class BasketballPFBoxScoreStat : TagDefinitionReportStat
{
    public BasketballPFBoxScoreStat() : base("PF", "5e456a24cdfb44a81c4b2c50",
        ReportCellBorderStyle.TopBorder | ReportCellBorderStyle.RightBorder)
    {
    }
}

internal class BasketballREBBoxScoreStat : MultipleTagDefinitionReportStat
{
    public BasketballREBBoxScoreStat() : base("REB", "5e456a24cdfb44a81c4b2c48", "5ebba0a3cdef3e9afaa57034")
    {
    }

    public override bool DisplayEmptyValueInTeamRow => true;
}

internal class BasketballSTLBoxScoreStat : TagDefinitionReportStat
{
    public BasketballSTLBoxScoreStat() : base("STL", "5e456a24cdfb44a81c4b2c4b",
        ReportCellBorderStyle.TopBorder | ReportCellBorderStyle.LeftBorder)
    {
    }
}

internal class BasketballTOBoxScoreStat : TagDefinitionReportStat
{
    public BasketballTOBoxScoreStat() : base("TO", "5e456a24cdfb44a81c4b2c46")
    {
    }

    public override bool DisplayEmptyValueInTeamRow => true;
}

public abstract class PercentageBaseBoxScoreStat : ReportStat
{
    protected int Denominator { get; set; }

    protected PercentageBaseBoxScoreStat(string statName) : base(statName)
    {
        CellHorizontalContentAlignment = ReportCellHorizontalAlignment.Right;
        // Adds a left border to whatever style the base set; subclasses can add more with |=.
        CellBorderStyle |= ReportCellBorderStyle.LeftBorder;
    }

    public override string GetFormattedCount()
    {
        // With zero attempts the cell stays blank unless DisplayEmptyValue is set.
        if (!DisplayEmptyValue && Denominator == 0)
        {
            return "";
        }

        // Values of 100 or more lose their fraction by truncation, so 100.0 shows as "100".
        if (Count >= 100)
        {
            return ((int) Count).ToString();
        }

        // Reached only when DisplayEmptyValue is set, so zero attempts then show "0" instead of a
        // blank cell.
        if (Denominator == 0)
        {
            return "0";
        }

        // One decimal with the current culture's separators, so 66.666 becomes "66.7".
        return Count.ToString("N1");
    }
}
