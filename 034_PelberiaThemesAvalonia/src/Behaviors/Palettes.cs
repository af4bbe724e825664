namespace Pelberia.Themes.Avalonia.Behaviors;

/// <summary>
/// The colour set that styles read from MonochromeControlBehavior.ButtonPalette.
/// </summary>
public class ButtonPalette
{
}

/// <summary>
/// The colour set that styles read from MonochromeControlBehavior.TextBoxPalette.
/// </summary>
public class TextBoxPalette
{
}
