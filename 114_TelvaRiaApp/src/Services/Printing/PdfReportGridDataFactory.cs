/*
 * Describes the printed tag report as a paged grid: a frozen Tags column followed by count and
 * percentage columns, each reading one value from the line's report model. The caller's key list
 * reorders the columns. The builder then splits the view models into pages, bounded by a total row
 * height and a column count. The text of each Tags cell comes from GetTagsColumnValue, and
 * GetTagReportRootCellControl draws that cell, indenting its text by the line's player and
 * play-type levels.
 */
using TelvaRia.Model.Reporting;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Games;
using TelvaRia.App.Extensions;

namespace TelvaRia.App.Services.Printing;

public class PdfReportGridDataFactory : IPdfGridDataFactory<TagReportLineViewModel>
{
    /// <summary>
    /// Width given to every column except the frozen Tags column.
    /// </summary>
    private const double StandardColumnWidth = 55;

    /// <summary>
    /// maxRowsTotalHeight and maxColumns are handed straight to the grid builder, which decides
    /// where pages break; viewModels is copied to an array for it.
    /// </summary>
    public PagePrintContext[] GetGridPages(IReadOnlyCollection<TagReportLineViewModel> viewModels, IReadOnlyCollection<string> orderedColumnKeys, int maxRowsTotalHeight,
        int maxColumns)
    {
        // Applied to the whole grid through WithGridMargin: 40 left and right, 10 on top.
        var frozenColumnMargin = new Thickness(40, 10, 40, 0);

        // Columns are declared here in a default order, but ApplyColumnsOrder rearranges them by
        // orderedColumnKeys before pages are built. Decimal values go through AddFpColumn with a
        // format string: three decimals for PPP and one for each percentage.
        return new PrintGridBuilder<TagReportLineViewModel>(maxRowsTotalHeight, maxColumns)
            .WithGridMargin(frozenColumnMargin)
            .AddFrozenColumn("Tags", vm => GetTagsColumnValue(vm.Expression, vm.Model, vm.ParentRow), GetTagReportRootCellControl)
            .AddColumn("Poss", vm => vm.Model.Possessions, propertyName: nameof(TagReport.Possessions), columnWidth: StandardColumnWidth)
            .AddColumn("Points", vm => vm.Model.PointsMade, propertyName: nameof(TagReport.PointsMade), columnWidth: StandardColumnWidth)
            .AddFpColumn("PPP", vm => vm.Model.Ppp, "{0:0.000}", StandardColumnWidth, nameof(TagReport.Ppp))
            .AddColumn("FGA", vm => vm.Model.ShotAttempt, propertyName: nameof(TagReport.ShotAttempt), columnWidth: StandardColumnWidth)
            .AddColumn("FGM", vm => vm.Model.ShotMade, propertyName: nameof(TagReport.ShotMade), columnWidth: StandardColumnWidth)
            .AddColumn("FGm", vm => vm.Model.ShotMiss, propertyName: nameof(TagReport.ShotMiss), columnWidth: StandardColumnWidth)
            .AddFpColumn("FG%", vm => vm.Model.FieldGoalPercentage, "{0:0.0}", StandardColumnWidth, nameof(TagReport.FieldGoalPercentage))
            .AddFpColumn("eFG%", vm => vm.Model.AdjustedFieldGoalPercentage, "{0:0.0}", StandardColumnWidth, nameof(TagReport.AdjustedFieldGoalPercentage))
            .AddColumn("2FGA", vm => vm.Model.Shot2Attempt, propertyName: nameof(TagReport.Shot2Attempt), columnWidth: StandardColumnWidth)
            .AddColumn("2FGM", vm => vm.Model.Shot2Made, propertyName: nameof(TagReport.Shot2Made), columnWidth: StandardColumnWidth)
            .AddColumn("2FGm", vm => vm.Model.Shot2Miss, propertyName: nameof(TagReport.Shot2Miss), columnWidth: StandardColumnWidth)
            .AddFpColumn("2FG%", vm => vm.Model.Shot2Percentage, "{0:0.0}", StandardColumnWidth, nameof(TagReport.Shot2Percentage))
            .AddColumn("3FGA", vm => vm.Model.Shot3Attempt, propertyName: nameof(TagReport.Shot3Attempt), columnWidth: StandardColumnWidth)
            .AddColumn("3FGM", vm => vm.Model.Shot3Made, propertyName: nameof(TagReport.Shot3Made), columnWidth: StandardColumnWidth)
            .AddColumn("3FGm", vm => vm.Model.Shot3Miss, propertyName: nameof(TagReport.Shot3Miss), columnWidth: StandardColumnWidth)
            .AddFpColumn("3FG%", vm => vm.Model.Shot3Percentage, "{0:0.0}", StandardColumnWidth, nameof(TagReport.Shot3Percentage))
            .AddColumn("FTA", vm => vm.Model.Ftattempt, propertyName: "FtAttempt", columnWidth: StandardColumnWidth)
            .AddColumn("FTM", vm => vm.Model.Ftmade, propertyName: "FtMade", columnWidth: StandardColumnWidth)
            .AddColumn("FTm", vm => vm.Model.Ftmiss, propertyName: "FtMiss", columnWidth: StandardColumnWidth)
            .AddFpColumn("FT%", vm => vm.Model.FtPercentage, "{0:0.0}", StandardColumnWidth, nameof(TagReport.FtPercentage))
            .AddColumn("TO", vm => vm.Model.Turnover, propertyName: nameof(TagReport.Turnover), columnWidth: StandardColumnWidth)
            .AddFpColumn("%TO", vm => vm.Model.TurnoverPercentage, "{0:0.0}", StandardColumnWidth, nameof(TagReport.TurnoverPercentage))
            .AddFpColumn("%SF", vm => vm.Model.ShootingFoulPercentage, "{0:0.0}", StandardColumnWidth, nameof(TagReport.ShootingFoulPercentage))
            .AddFpColumn("%Score", vm => vm.Model.ScorePercentage, "{0:0.0}", StandardColumnWidth, nameof(TagReport.ScorePercentage))
            .AddColumn("+1", vm => vm.Model.PlusOne, propertyName: nameof(TagReport.PlusOne), columnWidth: StandardColumnWidth)
            .AddFpColumn("%+1", vm => vm.Model.AndOnePercentage, "{0:0.0}", StandardColumnWidth, nameof(TagReport.AndOnePercentage))
            .ApplyColumnsOrder(orderedColumnKeys)
            .BuildManyPages(viewModels.ToArray());
    }

    private Thickness ToMargin(int? playerLevel, int? playTypeLevel)
    {
        // The left indent is ten units per level, summed over the player and play-type levels with
        // null counted as zero, plus one. For example, player level 1 and play-type level 2 give
        // (1+2)*10+1 = 31, while both null give 1. Top and bottom are 10, right is 20.
        var playerExpanderSimulation = Convert.ToDouble(((playerLevel ?? 0) + (playTypeLevel ?? 0)) * 10) + 1;

        return new Thickness(playerExpanderSimulation, 10, 20, 10);
    }

    /// <summary>
    /// Picks the Tags cell text from the tag, the player and the play type, testing the cases in
    /// order so that the first match wins.
    /// </summary>
    private string GetTagsColumnValue(TagPlaceholder tagPlaceholder, TagReport tagReport, IReportRow? parentRow)
    {
        var tagPlaceholderName = tagPlaceholder?.Name ?? string.Empty;

        var player = tagReport.Player;
        var playType = tagReport.PlayType;
        var playerLevel = tagReport.PlayerLevel;
        var playTypeLevel = tagReport.PlayTypeLevel;

        // A root line (both levels zero) or a line with no parent shows the tag name, or an empty
        // string when the tag is null; && binds tighter than || here.
        if (playerLevel == 0 && playTypeLevel == 0 || parentRow == null)
        {
            return tagPlaceholderName;
        }

        // When the parent row has every player and play type expanded, a first-level play-type
        // line shows both, as "player > playType".
        if (parentRow.HasAllPlayersAndAllPlayTypesExpanded() && playTypeLevel == 1)
        {
            return player + " > " + playType;
        }

        // A player line with no play-type level shows the player alone.
        if (playerLevel > 0 && playTypeLevel == 0)
        {
            return player;
        }

        // Any other line with a positive play-type level shows the play type alone.
        if (playTypeLevel > 0)
        {
            return playType;
        }

        // Reached only when no case above matches, which leaves the cell blank.
        return string.Empty;
    }

    /// <summary>
    /// Builds the Tags cell as a grid fixed at 200 wide and capped at 400 high. It holds a
    /// wrapping, left-aligned text block on the light background, indented by ToMargin from the
    /// line's levels. A one-unit rectangle at its right edge serves as the cell's vertical grid
    /// line. ZIndex 1 draws the grid above siblings that have a lower ZIndex.
    /// </summary>
    private Avalonia.Controls.Control GetTagReportRootCellControl(TagReportLineViewModel tagReportLine, string propertyValue)
    {
        // basic grid
        var grid = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            MinWidth = 200,
            MaxWidth = 200,
            MaxHeight = 400D,
            ZIndex = 1
        };

        // TextBlock (which represents the Column Content).
        grid.Children.Add(new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = TextAlignment.Left,
            TextWrapping = TextWrapping.Wrap,
            Background = PrintConstants.LightBackgroundBrush,
            Text = propertyValue,
            Margin = ToMargin(tagReportLine.Model.PlayerLevel, tagReportLine.Model.PlayTypeLevel)
        });

        // On the Right, a Rectangle (which represents the CELL separator (or Grid Line with standard Grids)).
        grid.Children.Add(new Rectangle
        {
            Width = 1,
            Fill = PrintConstants.DarkBackgroundHeaderBrush,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 0, 1, 0)
        });

        return grid;
    }
}
