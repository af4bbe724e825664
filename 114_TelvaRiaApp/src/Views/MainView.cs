/*
 * Root control of the app: it loads its XAML, takes MainViewModel from the Splat service locator
 * as its data context, and tags the AppRoot grid with a style class naming the operating system,
 * so styles can differ by platform.
 */
using System.Runtime.InteropServices;
using Avalonia.Controls;
using TelvaRia.App.Test;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using Avalonia.Markup.Xaml;
using Splat;
using Pelberia.Controls;

namespace TelvaRia.App.Views;

public class MainView : UserControl
{
    /// <summary>
    /// Runs once, before the first MainView is built, adding TestViewModel to the list of available
    /// views.
    /// </summary>
    static MainView()
    {
        ApplicationViews.AvailableViews.Add(typeof(TestViewModel));
    }

    public MainView()
    {
        InitializeComponent();

        DataContext = Locator.Current.GetService<MainViewModel>();

        var mainGrid = this.FindControl<Grid>("AppRoot");
        mainGrid.Classes.Add(GetOperatingSystemClassName());
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// OS X is checked first and split by processor: an Apple M1 machine gives macOSM1 and other
    /// Macs give macOS; a platform matching none of the three checks gives OtherOS.
    /// </summary>
    private string GetOperatingSystemClassName()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return MacOSHelper.IsAppleM1Processor() ? "macOSM1" : "macOS";
        }
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return "Windows";
        }
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            return "Linux";
        }
        return "OtherOS";
    }
}
