/*
 * Login view as a ReactiveUI user control typed to LoginViewModel; its layout comes from XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
  public sealed class LoginViewNew : ReactiveUserControl<LoginViewModel>
  {
    /// <summary>
    /// Loading the XAML in the constructor builds the control's visual content before it is shown.
    /// </summary>
    public LoginViewNew() => AvaloniaXamlLoader.Load(this);
  }
}
