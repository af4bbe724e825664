/*
 * Code-behind for the Tags user control, whose constructor loads its XAML markup through
 * AvaloniaXamlLoader.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace Pelberia.Client.Controls.Tagging.Editors;

public partial class Tags : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public Tags()
    {
        InitializeComponent();
    }
}
