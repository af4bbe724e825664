/*
 * Code-behind for a user control whose layout is loaded from its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TelvaRia.Controls.MessageBox;

public class MessageBoxView : UserControl
{
    public MessageBoxView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
