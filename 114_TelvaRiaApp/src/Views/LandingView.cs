/*
 * Landing view for LandingViewModel; the constructor loads its content from the matching XAML
 * markup.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class LandingView : NavigationViewBase<LandingViewModel>
{
    public LandingView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
