/*
 * Code-behind that loads the control's XAML markup when it is constructed.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;

public partial class TransparencyPicker : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public TransparencyPicker()
    {
        InitializeComponent();
    }
}
