using System.Globalization;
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
}
