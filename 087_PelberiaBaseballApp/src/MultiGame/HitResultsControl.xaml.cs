/*
 * Avalonia user control with no logic of its own; the constructor loads its layout from the
 * matching XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.MultiGame;

public partial class HitResultsControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public HitResultsControl()
    {
        InitializeComponent();
    }
}
