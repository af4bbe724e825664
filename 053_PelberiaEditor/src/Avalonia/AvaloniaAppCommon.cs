/*
 * Startup and shutdown sequence around an IApplication. The constructor builds a disk storage
 * locator from the entry assembly's location, then hooks global exception handling and configures
 * logging, so the startup line and every later step can log. OnStartup either forwards the launch
 * argument to an already running instance and quits, or runs initialization, telemetry, the
 * bootstrapper and the root services in that order. OnUILoaded then claims the custom scheme for
 * this instance, and OnExit disposes the scheme service before shutting down and disposing the
 * application.
 */
using Serilog;

using Pelberia.Editor.Model;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.LocalData;

using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Pelberia.Editor.Avalonia;

public class AvaloniaAppCommon
{
    public IApplication PlatformImpl => _application;

    private readonly IApplication _application;
    private readonly IStorageLocator _storageLocator;
    private readonly Client.Communication.Interfaces.ICustomAppSchemeService _appSchemeService;

    public AvaloniaAppCommon(IApplication application, Client.Communication.Interfaces.ICustomAppSchemeService appSchemeService, IAppConfigurationService appConfiguration)
    {
        _application = application;
        // Assembly.Location is a full file path, so the Uri built here is an absolute file URI of
        // the entry assembly.
        _storageLocator = new DiskStorageLocator(new Uri(Assembly.GetEntryAssembly().Location), _application.Storage);
        _appSchemeService = appSchemeService;
        
        _application.RegisterExceptionHandling();
        _application.SetupLogging(_storageLocator, appConfiguration);

        Log.Logger.Information("Starting {Application} {Version} {OSVersion} {OSArchitecture} {Framework} {ProcessArchitecture}",
            Constants.Application.Name,
            Constants.Application.Version,
            RuntimeInformation.OSDescription,
            RuntimeInformation.OSArchitecture,
            RuntimeInformation.FrameworkDescription,
            RuntimeInformation.ProcessArchitecture);
    }

    public void OnStartup(string[] args)
    {
        // A second launch only passes its first argument to the running instance, brings that
        // instance forward and quits; none of the services below are started for it.
        if (!_application.IsSingleInstance())
        {
            _appSchemeService.ProcessInitArguments(args?.FirstOrDefault());

            _application.FocusExistingInstance();
            _application.Quit(true);
            return;
        }

        // Telemetry and the bootstrapper both take the storage locator built in the constructor,
        // and they run only after Initialize.
        _application.Initialize();
        _application.SetupTelemetry(_storageLocator);
        _application.InitializeBootstrapper(_storageLocator);
        _application.StartRootServices();
    }

    public void OnUILoaded()
    {
        _appSchemeService.EnsureCustomSchemeAssociation();
        _appSchemeService.RegisterAsMainInstance();
    }

    public void OnExit()
    {
        _appSchemeService?.Dispose();
        _application.OnShutdown();
        _application.Dispose();
    }
}
