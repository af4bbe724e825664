/*
 * Code-behind for a user control whose visual content comes from its paired XAML markup at
 * construction.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Themes.Avalonia.ValueConverters;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.View.Controls;

public partial class RecordingStats : UserControl
{
    /// <summary>
    /// Loads the markup into this instance, building its child controls.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public RecordingStats() {
        InitializeComponent();
    }
}
