/*
 * Avalonia user control whose layout is loaded from its XAML at construction.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App;

public sealed partial class ConnectionHealthControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public ConnectionHealthControl()
    {
        InitializeComponent();
    }
}
