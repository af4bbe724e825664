/*
 * Builds the paged print layout for a leaderboard table. GetGridPages sets up a PrintGridBuilder
 * with a frozen row-number column, two wide text columns for player and team, and a long run of
 * stat columns. It then reorders the columns by the caller's keys and splits the rows into pages
 * limited by maxRows and maxColumns. Player and team cells are drawn by GetWideCellControl, which
 * wraps the text inside a clipped box of fixed height. Floating-point stats are formatted through
 * format strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.App.Extensions;

namespace TelvaRia.App.Services.Printing;

public class PdfLeaderboardsGridDataFactory : IPdfGridDataFactory<LeaderboardsRowViewModel>
{
    /// <summary>
    /// Width of each numeric stat column and of the frozen "#" column; the player and team columns
    /// use WideColumnWidth instead.
    /// </summary>
    private const double StandardColumnWidth = 55;
    private const double WideColumnWidth = 190;

    public PagePrintContext[] GetGridPages(
        IReadOnlyCollection<LeaderboardsRowViewModel> viewModels,
        IReadOnlyCollection<string> orderedColumnKeys,
        int maxRows, 
        int maxColumns)
    {
        // Used only as the top grid margin; the left and right margins are fixed at 40 and the
        // bottom margin is 0.
        const int margin = 10;

        // Columns are declared in a default order and carry columnKey values; ApplyColumnsOrder
        // rearranges them by orderedColumnKeys before BuildManyPages pages the rows as an array.
        // The Player column passes a condition that needs a nonzero PlayerId and a non-empty name,
        // while Team passes null there. PPP keeps three decimals (1.23456 gives "1.235"), and the
        // percentage columns keep one (45.67 gives "45.7").
        return new PrintGridBuilder<LeaderboardsRowViewModel>(maxRows, maxColumns)
                        .WithGridMargin(new Thickness(40, margin, 40, 0))
                        .AddFrozenColumn("#", i => i.RowNumber, width: StandardColumnWidth)
                        .AddColumn("Player", i => i.Model.Player, i => i.Model.PlayerId != 0 && !string.IsNullOrEmpty(i.Model.Player), (vm, text) => GetWideCellControl(text, WideColumnWidth), width: WideColumnWidth, frozen: false, columnKey: "Player")
                        .AddColumn("Team", i => i.TeamName, null, (vm, text) => GetWideCellControl(text, WideColumnWidth),  width: WideColumnWidth, columnKey: "TeamName")
                        .AddColumn("GP", i => i.Model.GamesPlayed, width: StandardColumnWidth, columnKey: "GamesPlayed")
                        .AddColumn("Poss", i => i.Model.Possessions, width: StandardColumnWidth, columnKey: "Possessions")
                        .AddColumn("Points", i => i.Model.PointsMade, width: StandardColumnWidth, columnKey: "PointsMade")
                        .AddFpColumn("PPP", i => i.Model.Ppp, "{0:0.000}", width: StandardColumnWidth, columnKey: "Ppp")
                        .AddColumn("FGA", i => i.Model.ShotAttempt, width: StandardColumnWidth, columnKey: "ShotAttempt")
                        .AddColumn("FGM", i => i.Model.ShotMade, width: StandardColumnWidth, columnKey: "ShotMade")
                        .AddColumn("FGm", i => i.Model.ShotMiss, width: StandardColumnWidth, columnKey: "ShotMiss")
                        .AddFpColumn("FG%", i => i.Model.FieldGoalPercentage, "{0:0.0}", width: StandardColumnWidth, columnKey: "FieldGoalPercentage")
                        .AddFpColumn("eFG%", i => i.Model.AdjustedFieldGoalPercentage, "{0:0.0}", width: StandardColumnWidth, columnKey: "AdjustedFieldGoalPercentage")
                        .AddColumn("2FGA", i => i.Model.Shot2Attempt, width: StandardColumnWidth, columnKey: "Shot2Attempt")
                        .AddColumn("2FGM", i => i.Model.Shot2Made, width: StandardColumnWidth, columnKey: "Shot2Made")
                        .AddColumn("2FGm", i => i.Model.Shot2Miss, width: StandardColumnWidth, columnKey: "Shot2Miss")
                        .AddFpColumn("2FG%", i => i.Model.Shot2Percentage, "{0:0.0}", width: StandardColumnWidth, columnKey: "Shot2Percentage")
                        .AddColumn("3FGA", i => i.Model.Shot3Attempt, width: StandardColumnWidth, columnKey: "Shot3Attempt")
                        .AddColumn("3FGM", i => i.Model.Shot3Made, width: StandardColumnWidth, columnKey: "Shot3Made")
                        .AddColumn("3FGm", i => i.Model.Shot3Miss, width: StandardColumnWidth, columnKey: "Shot3Miss")
                        .AddFpColumn("3FG%", i => i.Model.Shot3Percentage, "{0:0.0}", width: StandardColumnWidth, columnKey: "Shot3Percentage")
                        .AddColumn("FTA", i => i.Model.Ftattempt, width: StandardColumnWidth, columnKey: "FtAttempt")
                        .AddColumn("FTM", i => i.Model.Ftmade, width: StandardColumnWidth, columnKey: "FtMade")
                        .AddColumn("FTm", i => i.Model.Ftmiss, width: StandardColumnWidth, columnKey: "FtMiss")
                        .AddFpColumn("FT%", i => i.Model.FtPercentage, "{0:0.0}", width: StandardColumnWidth, columnKey: "FtPercentage")
                        .AddColumn("TO", i => i.Model.Turnover, width: StandardColumnWidth, columnKey: "Turnover")
                        .AddFpColumn("%TO", i => i.Model.TurnoverPercentage, "{0:0.0}", width: StandardColumnWidth, columnKey: "TurnoverPercentage")
                        .AddFpColumn("%SF", i => i.Model.ShootingFoulPercentage, "{0:0.0}", width: StandardColumnWidth, columnKey: "ShootingFoulPercentage")
                        .AddFpColumn("%Score", i => i.Model.ScorePercentage, "{0:0.0}", width: StandardColumnWidth, columnKey: "ScorePercentage")
                        .AddColumn("+1", i => i.Model.PlusOne, width: StandardColumnWidth, columnKey: "PlusOne")
                        .AddFpColumn("%+1", i => i.Model.AndOnePercentage, "{0:0.0}", width: StandardColumnWidth, columnKey: "PlusOnePercentage")
                        .ApplyColumnsOrder(orderedColumnKeys)
                        .BuildManyPages(viewModels.ToArray());
    }

    /// <summary>
    /// Text width is the column width minus the 20-unit left and right margins, so a 190 column
    /// leaves 150 for text. Long names wrap onto more lines.
    /// </summary>
    private Control GetWideCellControl(String textValue, double width)
    {
        var textBlock = new TextBlock
        {
            Text = textValue,
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Left,
            Margin = new Thickness(20, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Width = width - 40,
        };

        // The fixed height of 35 and ClipToBounds cut off any wrapped lines that do not fit, so
        // every wide cell keeps the same row height.
        return new Border
        {
            Child = textBlock,
            VerticalAlignment = VerticalAlignment.Center,
            Height = 35,
            ClipToBounds = true
        };
    }
}
