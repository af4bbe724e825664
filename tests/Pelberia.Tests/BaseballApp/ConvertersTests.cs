using System.Globalization;
using Avalonia.Media;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DatePanel;

namespace Pelberia.Tests.BaseballApp;

// The bunt attempts report sets its section headers in bold and every row under them in normal weight.
public class ConvertersTests
{
    private static object Weight(BuntAttemptsRowGeneral.BuntAttemptsRow row) =>
        global::Pelberia.Baseball.App.Converters.BuntAttemptRowFontWeightConverter.Convert(row, typeof(FontWeight), null, CultureInfo.InvariantCulture);

    [Fact]
    public void BuntAttemptHeadersAreBoldAndTheirRowsNormal()
    {
        Assert.Equal(FontWeight.Bold, Weight(BuntAttemptsRowGeneral.BuntAttemptsRow.OUTS));
        Assert.Equal(FontWeight.Bold, Weight(BuntAttemptsRowGeneral.BuntAttemptsRow.DIRECTION));
        Assert.Equal(FontWeight.Normal, Weight(BuntAttemptsRowGeneral.BuntAttemptsRow.Out1));
    }

    // The plate discipline report (Pitch Types Pitch Result) names each row's pitch type and shows
    // each cell's count with its percentage.
    [Fact]
    public void PlateDisciplineRowsNameTheirPitchTypeAndCellsTheirCount()
    {
        var row = new PlateDisciplineReportResult(ReportPitchType.Overall, null!);
        row.Pitches.Count = 3;
        row.Pitches.Percentage = 12.5;

        Assert.Equal("Overall", global::Pelberia.Baseball.App.Converters.ReportPitchTypeName.Convert(row.ReportPitchType, typeof(object), null, CultureInfo.InvariantCulture));
        Assert.Equal("Curveball", global::Pelberia.Baseball.App.Converters.ReportPitchTypeName.Convert(ReportPitchType.Curveball, typeof(object), null, CultureInfo.InvariantCulture));
        Assert.Equal("3 (12.5%)", global::Pelberia.Baseball.App.Converters.StringsFormatCountInCell.Convert(row.Pitches, typeof(string), null, CultureInfo.InvariantCulture));
    }

    // The Fielding, Throwing, Pickoffs and Hitter Attributes reports name their rows from the row fields the views bind.
    [Fact]
    public void FieldingThrowingPickoffAndHitterRowsAreNamed()
    {
        static object? Name(Avalonia.Data.Converters.IValueConverter c, object v) => c.Convert(v, typeof(object), null, CultureInfo.InvariantCulture);

        Assert.Equal("OVERALL", Name(global::Pelberia.Baseball.App.Converters.FieldingRowName, new FieldingReportResult(FieldingRowGeneral.FieldingRow.OVERALL, null!)));
        Assert.Equal("Clean", Name(global::Pelberia.Baseball.App.Converters.FieldingRowName, new FieldingReportResult(FieldingRowGeneral.FieldingRow.FIELDINGTYPE, FieldingRowGeneral.FieldingTypeRow.Clean, null!)));
        Assert.Equal("THROWTYPE", Name(global::Pelberia.Baseball.App.Converters.ThrowingRowName, new ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow.THROWTYPE, null!)));
        Assert.Equal("Overall POA", Name(global::Pelberia.Baseball.App.Converters.PickoffAttemptRowName, PickoffAttemptRow.OverallPOA));
        Assert.Equal("Leg kick", Name(global::Pelberia.Baseball.App.Converters.HittingApproachRowName, HittingApproachRow.LegKick));
    }

    // The Fielding and Throwing reports style their rows from the row the views bind: a major row opens its sub-rows
    // (its toggle's arrow) and reads bold, and the all bunts Bip type row opens its bunt rows.
    [Fact]
    public void FieldingAndThrowingMajorRowsExpandAndReadBold()
    {
        static object? Style(Avalonia.Data.Converters.IValueConverter c, object v) => c.Convert(v, typeof(object), null, CultureInfo.InvariantCulture);
        var fielding = new FieldingReportResult(FieldingRowGeneral.FieldingRow.FIELDINGTYPE, null!);
        var throwing = new ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow.THROWTYPE, null!);

        Assert.Equal(true, Style(global::Pelberia.Baseball.App.Converters.FlagExpanderOrTextFielding, fielding));
        Assert.Equal(FontWeight.Bold, Style(global::Pelberia.Baseball.App.Converters.TextBoldOrNormalFielding, fielding));
        Assert.Equal(true, Style(global::Pelberia.Baseball.App.Converters.FlagExpanderOrTextThrowing, throwing));
        Assert.Equal(FontWeight.Bold, Style(global::Pelberia.Baseball.App.Converters.TextBoldOrNormalThrowing, throwing));
        Assert.Equal(true, Style(global::Pelberia.Baseball.App.Converters.FlagSubExpanderOrTextThrowing, ThrowingRowGeneraL.BipType.AllBunts));
    }

    // The Basic Stats report's Pitch result, Bip type, Bip result and Non bip result rows name their row (the rows carry the
    // report's own row values; the non-BIP name's binding starts unset, then gets the row and its grid).
    [Fact]
    public void BasicStatsResultRowsAreNamed()
    {
        static object? Name(Avalonia.Data.Converters.IValueConverter c, object v) => c.Convert(v, typeof(object), null, CultureInfo.InvariantCulture);
        var nonBip = global::Pelberia.Baseball.App.Converters.BasicStatsReportRowsNonBipResultName;

        Assert.Equal("Strike taken", Name(global::Pelberia.Baseball.App.Converters.BasicStatsReportRowsPitchResultName, Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.StrikeTaken));
        Assert.Equal("Ground ball", Name(global::Pelberia.Baseball.App.Converters.BasicStatsReportRowsBipTypeName, Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.GroundBall));
        Assert.Equal("Single", Name(global::Pelberia.Baseball.App.Converters.BasicStatsReportRowsBipResultName, Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Single));
        Assert.Null(nonBip.Convert(new List<object?> { Avalonia.AvaloniaProperty.UnsetValue, null }, typeof(string), null, CultureInfo.InvariantCulture));
        Assert.Equal("Strikeout", nonBip.Convert(new List<object?> { Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Strikeout, null }, typeof(string), null, CultureInfo.InvariantCulture));
    }

    // A report cell that is not there yet reads in the plain black text.
    [Fact]
    public void AMissingReportCellIsBlack()
    {
        var brush = global::Pelberia.Baseball.App.Converters.DataReportValueToRowTextColor.Convert(null, typeof(IBrush), null, CultureInfo.InvariantCulture);

        Assert.Equal(Colors.Black, Assert.IsAssignableFrom<ISolidColorBrush>(brush).Color);
    }

    // A hitting or throwing hand filter's title names the one hand chosen, and both hands read as all.
    [Fact]
    public void AHandFilterTitleNamesTheChosenHand()
    {
        static object? Title(params object[] values) => global::Pelberia.Baseball.App.Converters.FilterTitleConverter.Convert(values, typeof(object), null, CultureInfo.InvariantCulture);
        var hitting = new ResTypeFilterHome(ResTypeFilterHome.TypeValue.HittingHand);

        Assert.Equal(Pelberia.Baseball.Resources.Core.DataPanel.FilterLHH, Title(hitting, PitchSummaryReportRow.OverallAndHand.LHH));
        Assert.Equal(Pelberia.Baseball.Resources.Core.DataPanel.FilterRHH, Title(new ResTypeFilterHome(ResTypeFilterHome.TypeValue.ThrowingHand), PitchSummaryReportRow.OverallAndHand.RHH));
        Assert.StartsWith(Pelberia.Baseball.Resources.Core.DataPanel.StatsAll, (string)Title(hitting, PitchSummaryReportRow.OverallAndHand.LHH, PitchSummaryReportRow.OverallAndHand.RHH)!);
    }
}
