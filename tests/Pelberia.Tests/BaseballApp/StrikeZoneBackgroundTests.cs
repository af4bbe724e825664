using System.Globalization;
using Avalonia;
using Avalonia.Media.Imaging;
using Pelberia.Baseball.App.Game;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Tests.BaseballApp;

public class StrikeZoneBackgroundTests
{
    // The single game's pitch chart seen from behind the plate shows the catcher-view strike-zone
    // background of the batter's hand (the images were embedded under another view's name).
    [Avalonia.Headless.XUnit.AvaloniaFact]
    public void TheCatcherViewShowsItsStrikeZoneBackground()
    {
        var image = AtBatDetailsControl.PitchViewPointToBkImage.Convert([PitchViewPoint.Batter, Hand.Left], typeof(object), null, CultureInfo.InvariantCulture);

        Assert.IsType<Bitmap>(image);
    }

    // The Pitchers/Batters view buttons sit under the pitch chart: their bottom margin is the
    // height between the chart's and the background's bottom edges, less their own height.
    [Fact]
    public void TheViewButtonsSitUnderThePitchChart()
    {
        var margin = AtBatDetailsControl.MoveToBottomUnderPitchViewPointToBkImageConverter.Convert(
            [new Rect(0, 0, 400, 500), new Rect(50, 100, 300, 300), new Rect(0, 0, 120, 30)], typeof(Thickness), null, CultureInfo.InvariantCulture);

        Assert.Equal(new Thickness(0, 0, 50, 70), margin);
    }
}
