/*
 * Avalonia user control for a LoginViewModel, whose whole layout comes from its matching XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Pelberia.VideoExpress.Core.ViewModels;

using Splat;
using ReactiveUI;
using Avalonia.ReactiveUI;

using Pelberia.Controls;
using Avalonia.Threading;
using Avalonia.Layout;
namespace Pelberia.VideoExpress.App.Views;
public sealed class LoginViewOld : ReactiveUserControl<LoginViewModel>
{
  public LoginViewOld()
  {
    // Builds the control's content from that XAML; without this call the control stays empty.
    AvaloniaXamlLoader.Load(this);
  }
}
