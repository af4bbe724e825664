using System.Globalization;
using Avalonia.Data;
using Pelberia.Editor.Model.Events;
using Pelberia.Themes.Avalonia.ValueConverters;
using Xunit;

namespace Pelberia.Tests.Controls;

public class MatchingEnumToBoolConverterTests
{
    // In a radio group bound to one enum, checking an option writes it back; the option that
    // checking it clears leaves the source as it is, for plain and nullable enum sources,
    // through the shared converter and the Editor's own.
    [Fact]
    public void Only_the_checked_option_of_a_radio_group_is_written_back()
    {
        var converter = new MatchingEnumToBoolConverter();

        Assert.Equal(PanelPlacement.TopRight, converter.ConvertBack(true, typeof(PanelPlacement), PanelPlacement.TopRight, CultureInfo.InvariantCulture));
        Assert.Same(BindingOperations.DoNothing, converter.ConvertBack(false, typeof(PanelPlacement), PanelPlacement.BottomLeft, CultureInfo.InvariantCulture));
        Assert.Same(BindingOperations.DoNothing, converter.ConvertBack(false, typeof(PanelPlacement?), PanelPlacement.BottomLeft, CultureInfo.InvariantCulture));
        Assert.Same(BindingOperations.DoNothing, new Pelberia.Editor.View.ValueConverters.MatchingEnumToBoolConverter().ConvertBack(false, typeof(PanelPlacement), "BottomLeft", CultureInfo.InvariantCulture));
    }
}
