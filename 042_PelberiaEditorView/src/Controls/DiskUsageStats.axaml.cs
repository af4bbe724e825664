/*
 * Backs a user control that only loads its XAML markup into itself when constructed.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Editor.View.Controls;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public partial class DiskUsageStats : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public DiskUsageStats()
    {
        // Child controls declared in the markup exist only after this load.
        InitializeComponent();
    }

}
