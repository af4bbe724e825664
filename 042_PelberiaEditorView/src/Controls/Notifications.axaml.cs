/*
 * Code-behind for a user control whose constructor loads its matching XAML markup at runtime.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Controls;

public partial class Notifications : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public Notifications()
    {
        InitializeComponent();
    }
}
