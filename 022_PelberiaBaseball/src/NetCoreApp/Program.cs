using Avalonia;
using Avalonia.ReactiveUI;

namespace Pelberia.Baseball.NetCoreApp;

public static class Program
{
    /// <summary>
    /// The baseball app's start: the bootstrapper registers the services and hooks its setup
    /// steps onto the builder; the desktop lifetime then runs App until its main window closes.
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
        var builder = AppBuilder.Configure<Pelberia.Baseball.App.App>()
            .UsePlatformDetect()
            .UseReactiveUI();

        new NetCoreAppBootstrapper().Initialize(builder, isBaseball: true);

        return builder.StartWithClassicDesktopLifetime(args);
    }
}
