/*
 * Avalonia user control whose content comes entirely from its paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App.Practice;

public sealed partial class BullpenGroupsControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BullpenGroupsControl()
    {
        // Builds the XAML-defined children during construction.
        this.InitializeComponent();
    }
}
