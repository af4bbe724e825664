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
}
