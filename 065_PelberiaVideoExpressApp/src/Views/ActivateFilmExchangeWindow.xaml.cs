/*
 * Runs an invite-activation action from the view model in a dialog, disabling the window while it
 * awaits and storing the result, then closing if the result asks to. Centering depends on the
 * platform: the owner on Windows at construction, the screen on macOS once initialized.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System;
using System.Runtime.InteropServices;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.App.Controls;

namespace Pelberia.VideoExpress.App.Views
{
    public sealed class ActivateFilmExchangeWindow : DraggableWindow
    {
        public ActivateFilmExchangeResult DialogResult { get; set; }
        public ActivateFilmExchangeWindow()
        {
            AvaloniaXamlLoader.Load(this);

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void ActivateFilmExchangeWindow_Initialized(object sender, EventArgs e)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                this.CenterOnScreen();
        }

        private async void OnContinueButtonClick(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ActivateFilmExchangeInviteViewModel;
            try
            {
                // Disabling the window blocks repeat clicks while the call is pending; the finally
                // block re-enables it even if the call throws.
                IsEnabled = false;
                // ConfigureAwait(true) resumes on the UI thread, which the following window
                // property changes and Close need.
                DialogResult = await viewModel.ActivateFilmExchangeInvite().ConfigureAwait(true);
            }
            finally
            {
                IsEnabled = true;
            }
            if (DialogResult.Close)
                Close();
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
