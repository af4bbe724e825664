/*
 * Opens maximized, loads its XAML and uses a new spray heat-map test view model as its data
 * context.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Common;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.App.Test;


public class SprayHMGridTestWindow : Window
{
    public SprayHMGridTestWindow()
    {
        WindowState = Avalonia.Controls.WindowState.Maximized;
        InitializeComponent();
        DataContext = new SprayHMGridTestViewModel();
        App.AttachDevTools(this);
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
