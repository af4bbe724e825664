using Avalonia.Headless.XUnit;
using Pelberia.Client.Controls.Avalonia.Controls;

namespace Pelberia.Tests.Controls;

public class AllowedCharactersTests
{
    // The numeric fields of the tagging and overlay editors (position, size, lead/lag) take at most
    // four digits and nothing else.
    [AvaloniaFact]
    public void NumericFieldTakesUpToFourDigitsOnly()
    {
        var behavior = new AllowedCharactersTextBoxBehavior { MaxLength = 4, RegularExpression = "^[0-9]+$" };

        Assert.True(behavior.IsAllowed("2000"));
        Assert.False(behavior.IsAllowed("20000"));
        Assert.False(behavior.IsAllowed("12a"));
    }
}
