/*
 * Style collection filled from its paired XAML when constructed.
 */
namespace TelvaRia.Controls;

public class DefaultStyles : Avalonia.Styling.Styles
{
    public DefaultStyles()
    {
        Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }
}
