/*
 * Settings view typed to AppSettingsViewModel; its content is loaded from the matching XAML when
 * constructed.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class AppSettingsView : NavigationViewBase<AppSettingsViewModel>
{
    public AppSettingsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
