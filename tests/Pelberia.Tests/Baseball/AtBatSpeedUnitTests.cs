using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Splat;

namespace Pelberia.Tests.Baseball;

// With the settings' speed unit at KPH the single game's Pictures layout floors a pitch's speed in km/h beside
// its "kph" (it showed the mph number), and the Pictures List's Velo column rounds it to a tenth (it showed 144.5190912).
public class AtBatSpeedUnitTests
{
    [Fact]
    public void The_at_bat_speeds_follow_the_settings_unit()
    {
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        var localization = (ILocalizationService)typeof(Pelberia.Baseball.App.Converters).GetProperty("Localization", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
        localization.MeasureVelocity = MeasureVelocity.KPH;
        try
        {
            var pitch = FakeOf.Create<IReadOnlyPitch>(("Speed", 89.8));
            string Convert(IValueConverter converter, object value) => (string)converter.Convert(value, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture)!;

            Assert.Equal("144", Convert(Pelberia.Baseball.App.Converters.FloorDoubleToString, 89.8));
            Assert.Equal(144.5.ToString(), Convert(Pelberia.Baseball.App.Converters.SpeedToStringWithModifierEmptyEmDash, pitch));
        }
        finally
        {
            localization.MeasureVelocity = MeasureVelocity.MPH;
        }
    }
}
