using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Reporting.Generating;

namespace Pelberia.Editor.ViewModel.Model;

/// <summary>The stats of a report: one group per team.</summary>
public class ReportStats
{
    public List<ReportTeamStats> Teams { get; } = [];
}

/// <summary>
/// One team's table: a row per player, an optional team-only row and the totals row, which adds up
/// the tags of all other rows.
/// </summary>
public class ReportTeamStats
{
    public ReportTeamStats(string teamName, int teamOrder, PlayerReportRowStats[] playerStats,
        TotalReportRowStats totalStats, TeamOnlyReportRowStats? teamOnlyStats = null)
    {
        TeamName = teamName;
        TeamOrder = teamOrder;
        PlayerStats = playerStats;
        TotalStats = totalStats;
        TeamOnlyStats = teamOnlyStats;

        var rows = teamOnlyStats is null ? playerStats.Cast<ReportRowStats>() : playerStats.Append<ReportRowStats>(teamOnlyStats);
        foreach (var row in rows)
        {
            for (var i = 0; i < row.Stats.Length && i < totalStats.Stats.Length; i++)
            {
                foreach (var tag in row.Stats[i].Tags)
                {
                    totalStats.Stats[i].AddTag(tag);
                }
            }
        }
    }

    public string TeamName { get; }

    public int TeamOrder { get; set; }

    public PlayerReportRowStats[] PlayerStats { get; }

    public TotalReportRowStats TotalStats { get; }

    public TeamOnlyReportRowStats? TeamOnlyStats { get; }

    /// <summary>The team name over the row titles, then one header per stat.</summary>
    public TableDataCell[] Headers =>
        TotalStats.Stats.Select(s => s.HeaderCell)
            .Prepend(new TableDataCell(TeamName ?? "", ReportCellHorizontalAlignment.Left, ReportCellBorderStyle.NoBorders, 2f))
            .ToArray();
}

/// <summary>One row of a team's table.</summary>
public abstract class ReportRowStats
{
    protected ReportRowStats(string teamName, ReportStat[] stats)
    {
        TeamName = teamName;
        Stats = stats;
    }

    public string TeamName { get; }

    public ReportStat[] Stats { get; }

    protected abstract string RowTitle { get; }

    public TableDataCell HeaderCell => new(RowTitle, ReportCellHorizontalAlignment.Left, ReportCellBorderStyle.NoBorders, 2f);

    public TableDataCell[] AllReportRowCells => Stats.Select(s => s.ValueCell).ToArray();
}

public class PlayerReportRowStats : ReportRowStats
{
    public PlayerReportRowStats(string playerName, string teamName, ReportStat[] stats) : base(teamName, stats)
    {
        PlayerName = playerName;
    }

    public string PlayerName { get; }

    /// <summary>True for the stand-in row that collects clips without a player.</summary>
    public bool IsDummyPlayer { get; set; }

    protected override string RowTitle => PlayerName ?? "";
}

/// <summary>Tags of clips that name the team but no player.</summary>
public class TeamOnlyReportRowStats : ReportRowStats
{
    public TeamOnlyReportRowStats(string teamName, ReportStat[] stats) : base(teamName, stats)
    {
        foreach (var stat in stats)
        {
            stat.DisplayEmptyValue = stat.DisplayEmptyValueInTeamRow;
        }
    }

    protected override string RowTitle => "Team";
}

public class TotalReportRowStats : ReportRowStats
{
    public TotalReportRowStats(string teamName, ReportStat[] stats) : base(teamName, stats)
    {
        foreach (var stat in stats)
        {
            stat.DisplayEmptyValue = stat.DisplayEmptyValueInTeamRow;
        }
    }

    protected override string RowTitle => "Total";
}
