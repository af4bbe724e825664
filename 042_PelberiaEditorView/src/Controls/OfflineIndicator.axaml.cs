/*
 * Constructing this user control runs AvaloniaXamlLoader to build its content from the matching
 * XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Controls;

public partial class OfflineIndicator : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public OfflineIndicator()
    {
        InitializeComponent();
    }
}
