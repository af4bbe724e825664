using Avalonia.Headless.XUnit;
using Pelberia.Controls;

namespace Pelberia.Tests.BaseballViews;

public class TextBlockFormattedTests
{
    [AvaloniaFact]
    public void Shows_its_value_through_the_format()
    {
        // As the filter views show an item's count.
        var text = new TextBlockFormatted { Format = "({0})", Template = 12 };
        Assert.Equal("(12)", text.Text);
    }
}
