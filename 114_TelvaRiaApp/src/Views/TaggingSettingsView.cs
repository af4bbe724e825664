/*
 * Tagging settings view for TaggingSettingsViewModel; the constructor loads its content from XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class TaggingSettingsView : NavigationViewBase<TaggingSettingsViewModel>
{
    public TaggingSettingsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
