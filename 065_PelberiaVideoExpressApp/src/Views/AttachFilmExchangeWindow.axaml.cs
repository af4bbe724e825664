/*
 * Dialog that positions itself by platform and, on Continue, asks its view model to attach the
 * film exchange invite, closing only when that call reports success; Cancel closes it at once.
 */
using Pelberia.VideoExpress.App.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Pelberia.VideoExpress.Core.ViewModels;
using System;
using System.Runtime.InteropServices;

namespace Pelberia.VideoExpress.App.Views
{
    /// <summary>
    /// Borderless dialog (SystemDecorations is None in the markup); its DataContext is an
    /// AttachFilmExchangeInviteViewModel instance created by the markup itself.
    /// </summary>
    public sealed class AttachFilmExchangeWindow : DraggableWindow
    {
        public AttachFilmExchangeWindow()
        {
            AvaloniaXamlLoader.Load(this);

            // Only Windows centers on the owner here; macOS centers on screen in the Initialized
            // handler instead.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner;
            }
        }

        private void AttachFilmExchangeWindow_Initialized(object sender, EventArgs e)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                AppExtensions.CenterOnScreen(this);
            }
        }

        private async void OnContinueButtonClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            bool success;

            try
            {
                var attachFilmExchangeInviteViewModel = (DataContext as AttachFilmExchangeInviteViewModel);
                // Disabling the whole window blocks repeated clicks while the await is pending,
                // and the finally block re-enables it even if the call throws.
                IsEnabled = false;
                success = await attachFilmExchangeInviteViewModel.AttachFilmExchangeInvite();

            }
            finally
            {
                IsEnabled = true;
            }

            // On false the dialog stays open so the user can retry or cancel.
            if (success)
            {
                Close();
            }
        }

        private void OnCancelButtonClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            Close();
        }
    }
}
