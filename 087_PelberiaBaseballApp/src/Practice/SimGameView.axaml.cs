/*
 * Code-behind for an Avalonia user control whose constructor loads its matching XAML markup when
 * created.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.Practice;

public partial class SimGameView : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public SimGameView()
    {
        InitializeComponent();
    }
}
