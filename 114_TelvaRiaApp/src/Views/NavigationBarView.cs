/*
 * Navigation bar control with no logic of its own; its content comes from XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views;

public class NavigationBarView : UserControl
{
    public NavigationBarView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
