/*
 * Login view for LoginViewModel; the constructor loads its content from the matching XAML markup.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class LoginView : NavigationViewBase<LoginViewModel>
{
    public LoginView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
