using System;
using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// An image button that shows an on/off state: IsToggled, set from its binding, puts the button
/// in the :toggled pseudo-class for the styles. Its command does the toggling.
/// </summary>
public class ImageToggleButton : ImageButton
{
    public static readonly StyledProperty<bool> IsToggledProperty =
        AvaloniaProperty.Register<ImageToggleButton, bool>(nameof(IsToggled));

    static ImageToggleButton()
    {
        IsToggledProperty.Changed.AddClassHandler<ImageToggleButton>((button, _) => button.PseudoClasses.Set(":toggled", button.IsToggled));
    }

    // Keeps the image button's theme and template.
    protected override Type StyleKeyOverride => typeof(ImageButton);

    public bool IsToggled
    {
        get => GetValue(IsToggledProperty);
        set => SetValue(IsToggledProperty, value);
    }
}
