/*
 * Code-behind for a XAML-defined control; the constructor only loads its markup and adds no logic.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Baseball.App.MultiGame;

public sealed partial class ZoomSlider : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public ZoomSlider()
    {
        InitializeComponent();
    }
}
