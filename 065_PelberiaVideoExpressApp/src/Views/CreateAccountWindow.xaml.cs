/*
 * Window for creating an account: Create disables the window while the view model's CreateAccount
 * runs, then closes it and shows a notification on success, and Cancel just closes it. On Windows
 * it is centred on its owner when built, and on macOS on the screen once initialized.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Splat;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.App.Controls;
using Pelberia.VideoExpress.Core.ViewModels;
using System;
using System.Runtime.InteropServices;

namespace Pelberia.VideoExpress.App.Views
{
  public class CreateAccountWindow : DraggableWindow
  {
    public CreateAccountWindow()
    {
      InitializeComponent();
      // Resolved from the Splat locator; it is used only to report a successful creation.
      _notifications = Locator.Current.GetService<INotificationService>();

      if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
      {
        this.WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner;
      }
    }

    private void InitializeComponent()
    {
      AvaloniaXamlLoader.Load(this);
    }

    INotificationService _notifications;
    private void CreateAccountWindow_Initialized(object sender, EventArgs e)
    {
      if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
      {
        this.CenterOnScreen();
      }

    }

    private async void OnCreateButtonClick(object sender, RoutedEventArgs e)
    {
      bool completed;
      try
      {
        // Disabling the whole window blocks repeat clicks while the call is pending, and the
        // finally block re-enables it even if CreateAccount throws.
        IsEnabled = false;
        // DataContext is expected to be a CreateAccountViewModel.
        completed = await (DataContext as CreateAccountViewModel).CreateAccount();
      }
      finally
      {
        IsEnabled = true;
      }

      if(completed)
      {
        // The window closes before the success message is awaited.
        Close();

        await _notifications.ShowMessage(Core.Resources.Master.Info_AccountCreated, Core.Resources.Master.Info);
      }

    }
    private void OnCancelButtonClick(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
