/*
 * Main window for MainViewModel. It loads its XAML, centres itself on screen only on Windows, and
 * sets its title to the application name plus a build version from the Splat service locator.
 */
namespace Pelberia.VideoExpress.App.Views
{
    using System.Runtime.InteropServices;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Markup.Xaml;
    using Avalonia.ReactiveUI;
    using ReactiveUI;
    using Pelberia.VideoExpress.Core.ViewModels;
    using Pelberia.VideoExpress.Model.Interfaces;
    using Splat;

    public sealed class MainWindow : ReactiveWindow<MainViewModel>
    {
        public MainWindow()
        {
            InitializeComponent();

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            this.WhenActivated(_ => { });
            this.Title = GetTitle();
        }

        private static string GetTitle()
        {
            // IConfigurationService must already be registered with Locator before this window is
            // built, because its BuildVersion is read on the next line.
            var configurationService = Locator.Current.GetService<IConfigurationService>();
            // The name and version are joined by a space, so "App" with version "1.2" gives the
            // title "App 1.2".
            return Application.Current.Name + " " + configurationService.BuildVersion;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
