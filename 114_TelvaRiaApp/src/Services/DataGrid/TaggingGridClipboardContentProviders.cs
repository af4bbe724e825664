/*
 * Defines two clipboard content providers for tagging grids, one for TagReportLineViewModel rows
 * and one for GameTagReportLineViewModel rows. Each constructor builds a CsvRowBuilder by chaining
 * AddColumn calls, pairing a header with a selector on the row, and hands it to the shared base
 * class. The games provider adds "#", "Result" and "Competition" columns around Name and otherwise
 * repeats the same statistic columns.
 */
using System;
using TelvaRia.App.Utilities;
using TelvaRia.Core.ViewModels.DataPanel.Games;

namespace TelvaRia.App.Services.DataGrid;

/// <summary>
/// Column set for TagReportLineViewModel rows.
/// </summary>
public class TaggingGridClipboardDefaultContentProvider : TaggingGridClipboardContentProviderBase<TagReportLineViewModel>
{
    /// <summary>
    /// The static factory runs on every constructor call, so each provider instance gets its own
    /// builder.
    /// </summary>
    public TaggingGridClipboardDefaultContentProvider() : base(CreateCsvRowBuilder())
    {
    }
    
    /// <summary>
    /// Player and Play Type read from the row's underlying Model; every other value comes from the
    /// line view model itself, with Name taken from Expression.ToString(). Some headers differ only
    /// in letter case, e.g. FGM selects ShotMade while FGm selects ShotMiss, and the same pattern
    /// holds for 2FG, 3FG and FT.
    /// </summary>
    private static CsvRowBuilder<TagReportLineViewModel> CreateCsvRowBuilder() =>
        new CsvRowBuilder<TagReportLineViewModel>()
            .AddColumn("Name", row => row.Expression.ToString())
            .AddColumn("Player", row => row.Model.Player)
            .AddColumn("Play Type", row => row.Model.PlayType)
            .AddColumn("Poss", row => row.Possessions)
            .AddColumn("Points", row => row.PointsMade)
            .AddColumn("PPP", row => row.Ppp)
            .AddColumn("FGA", row => row.ShotAttempt)
            .AddColumn("FGM", row => row.ShotMade)
            .AddColumn("FGm", row => row.ShotMiss)
            .AddColumn("FG%", row => row.FieldGoalPercentage)
            .AddColumn("eFG%", row => row.AdjustedFieldGoalPercentage)
            .AddColumn("2FGA", row => row.Shot2Attempt)
            .AddColumn("2FGM", row => row.Shot2Made)
            .AddColumn("2FGm", row => row.Shot2Miss)
            .AddColumn("2FG%", row => row.Shot2Percentage)
            .AddColumn("3FGA", row => row.Shot3Attempt)
            .AddColumn("3FGM", row => row.Shot3Made)
            .AddColumn("3FGm", row => row.Shot3Miss)
            .AddColumn("3FG%", row => row.Shot3Percentage)
            .AddColumn("FTA", row => row.FtAttempt)
            .AddColumn("FTM", row => row.FtMade)
            .AddColumn("FTm", row => row.FtMiss)
            .AddColumn("FT%", row => row.FtPercentage)
            .AddColumn("TO", row => row.Turnover)
            .AddColumn("%TO", row => row.TurnoverPercentage)
            .AddColumn("%SF", row => row.ShootingFoulPercentage)
            .AddColumn("%Score", row => row.ScorePercentage)
            .AddColumn("+1", row => row.PlusOne)
            .AddColumn("%+1", row => row.PlusOnePercentage);
}

/// <summary>
/// Column set for GameTagReportLineViewModel rows, which also carry the game order, result text and
/// competition name.
/// </summary>
public class TaggingGridClipboardGamesContentProvider : TaggingGridClipboardContentProviderBase<GameTagReportLineViewModel>
{
    public TaggingGridClipboardGamesContentProvider() : base(CreateCsvRowBuilder())
    {
    }

    /// <summary>
    /// From Player onward this list matches the default provider's header for header, so a column
    /// added or renamed there must be repeated here to keep both clipboard layouts aligned. The "#"
    /// column reads Order.DisplayNumber from each row.
    /// </summary>
    private static CsvRowBuilder<GameTagReportLineViewModel> CreateCsvRowBuilder() =>
        new CsvRowBuilder<GameTagReportLineViewModel>()
            .AddColumn("#", row => row.Order.DisplayNumber)
            .AddColumn("Name", row => row.Expression.ToString())
            .AddColumn("Result", row => row.ResultString)
            .AddColumn("Competition", row => row.CompetitionName)
            .AddColumn("Player", row => row.Model.Player)
            .AddColumn("Play Type", row => row.Model.PlayType)
            .AddColumn("Poss", row => row.Possessions)
            .AddColumn("Points", row => row.PointsMade)
            .AddColumn("PPP", row => row.Ppp)
            .AddColumn("FGA", row => row.ShotAttempt)
            .AddColumn("FGM", row => row.ShotMade)
            .AddColumn("FGm", row => row.ShotMiss)
            .AddColumn("FG%", row => row.FieldGoalPercentage)
            .AddColumn("eFG%", row => row.AdjustedFieldGoalPercentage)
            .AddColumn("2FGA", row => row.Shot2Attempt)
            .AddColumn("2FGM", row => row.Shot2Made)
            .AddColumn("2FGm", row => row.Shot2Miss)
            .AddColumn("2FG%", row => row.Shot2Percentage)
            .AddColumn("3FGA", row => row.Shot3Attempt)
            .AddColumn("3FGM", row => row.Shot3Made)
            .AddColumn("3FGm", row => row.Shot3Miss)
            .AddColumn("3FG%", row => row.Shot3Percentage)
            .AddColumn("FTA", row => row.FtAttempt)
            .AddColumn("FTM", row => row.FtMade)
            .AddColumn("FTm", row => row.FtMiss)
            .AddColumn("FT%", row => row.FtPercentage)
            .AddColumn("TO", row => row.Turnover)
            .AddColumn("%TO", row => row.TurnoverPercentage)
            .AddColumn("%SF", row => row.ShootingFoulPercentage)
            .AddColumn("%Score", row => row.ScorePercentage)
            .AddColumn("+1", row => row.PlusOne)
            .AddColumn("%+1", row => row.PlusOnePercentage);
}
