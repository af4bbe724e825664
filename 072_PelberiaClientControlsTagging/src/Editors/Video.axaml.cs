/*
 * Declares a user control whose content is loaded from its paired XAML markup at construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace Pelberia.Client.Controls.Tagging.Editors;

public partial class Video : UserControl
{
    /// <summary>
    /// Loads and applies the markup to this instance at runtime.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public Video()
    {
        InitializeComponent();
    }
}
