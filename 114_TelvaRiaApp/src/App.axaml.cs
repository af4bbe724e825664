/*
 * Starts the Avalonia application by loading its XAML, taking the main view model from the Splat
 * locator as data context, setting the icon path format, and taking the application name from
 * AppVersion. A cross-instance service is initialized at startup and disposed on desktop exit,
 * followed by a telemetry flush. Once framework setup completes, the main window's desktop scaling
 * is recorded.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
using Splat;
using TelvaRia.App.Services.CrossInstance;
using TelvaRia.Core.ViewModels;
using Pelberia.Client.Telemetry;
using Pelberia.Controls;

namespace TelvaRia.App;

public class App : Application
{
    public double InitialScaling { get; private set; } = 1;
    
    private Lazy<IAppInstancesService> AppInstancesService => new Lazy<IAppInstancesService>(() => Locator.Current.GetService<IAppInstancesService>());
    
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
        DataContext = Locator.Current.GetService<MainViewModel>(); 
        InitializeInternal();

        Name = AppVersion.Current.ToApplicationName();

        var applicationLifetime = this.AsDesktop();
        if (applicationLifetime != null)
        {
            // Removing before adding keeps a single OnAppExit subscription if Initialize runs
            // again.
            applicationLifetime.Exit -= OnAppExit;
            applicationLifetime.Exit += OnAppExit;
        }
        AppInstancesService.Value.Initialize();
    }

    public override void OnFrameworkInitializationCompleted()
    {
        base.OnFrameworkInitializationCompleted();
        if (ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime lifetime)
        {
            return;
        }
        // Non-desktop lifetimes return above and keep the default of 1.
        InitialScaling = lifetime.MainWindow.DesktopScaling;
    }
    
    private void InitializeInternal()
    {
        IconHolder.DefaultIconUriFmt = "avares://Pelberia/114_TelvaRiaApp/src/Styles/Icons/{0}.xaml";
    }    

    private void OnAppExit(object? sender, ControlledApplicationLifetimeExitEventArgs e)
    {
        AppInstancesService.Value.Dispose();
        OpenTelemetryClient.Instance.StopAndFlush();
    }
}
