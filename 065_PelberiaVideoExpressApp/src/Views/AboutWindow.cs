using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

using Pelberia.VideoExpress.App.Controls;
using Pelberia.VideoExpress.Core.Resources;

namespace Pelberia.VideoExpress.App.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public class AboutWindow : DraggableWindow
    {
        public AboutWindow()
        {
            // Loads the window's markup, which creates the controls the handlers below act on.
            AvaloniaXamlLoader.Load(this);

            // Centering over the owner applies only on Windows; other platforms keep the default
            // startup location.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner;
            }
        }

        #region Event Handlers

        private void version_Initialized(object sender, EventArgs args)
        {
            // Uses the file version of the entry assembly's file on disk as the format argument.
            var versionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location);

            (sender as TextBlock).Text = string.Format(Master.ApplicationVersion, versionInfo.FileVersion);
        }

        /// <summary>
        /// The year comes from the local clock when the block initializes.
        /// </summary>
        private void copyright_Initialized(object sender, EventArgs args)
        {
            (sender as TextBlock).Text = string.Format(Master.ApplicationCopyright, DateTime.Now.Year);
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
