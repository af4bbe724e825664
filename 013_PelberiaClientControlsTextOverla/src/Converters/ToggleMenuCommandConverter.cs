using System;
using System.Globalization;
using Avalonia.Data.Converters;
using ReactiveUI;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

/// <summary>
/// Gives a menu button the command it runs on a click: the menu's canvas toggles the menu. The button
/// passes whether the toggle-off modifier is held; the command hands that on with the menu.
/// </summary>
public class ToggleMenuCommandConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not TextOverlayMenuViewModel { Canvas: { } canvas } menu)
        {
            return null;
        }

        return ReactiveCommand.Create<bool>(isToggleOffModifierPressed =>
            canvas.ToggleMenuCommand.Execute(new ToggleTextOverlayMenuParameter(menu, isToggleOffModifierPressed)));
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
