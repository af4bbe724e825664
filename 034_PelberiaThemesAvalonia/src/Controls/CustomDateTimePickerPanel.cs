using Avalonia.Controls.Primitives;
using Avalonia.Input;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
///     Custom DateTimePickerPanel that ignores keyboard input.
/// </summary>
public class CustomDateTimePickerPanel : DateTimePickerPanel
{
    /// <inheritdoc />
    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Override the base class OnKeyDown event, to ignore all event inputs.
        // The panels order "closes" when the user presses any keyboard event, which is not wanted.
    }
}
