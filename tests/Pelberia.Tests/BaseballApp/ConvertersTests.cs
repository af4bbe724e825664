using System.Globalization;
using Avalonia.Media;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Model.DataPanel;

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
}
