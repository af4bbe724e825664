using Pelberia.Client.Communication;
using Pelberia.Data;
using Pelberia.Editor.Avalonia;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.App.AppCode;

public static class AppBootstrapper
{
    /// <summary>
    /// Core services start first, because the resolves below may depend on them.
    /// </summary>
    public static void StartRootServices()
    {
        DependencyResolver.Container.StartCrossPlatformServices();
        DependencyResolver.Container.StartSourceManagerServices();

        // === Start business logic ===
        DependencyResolver.Get<PlayerTimerGranularityManager>();

        // === Start the update service ===
        DependencyResolver.Get<Services.UpdateService>().Start();

        // Telemetry takes the user context only after the services are running.
        OpenTelemetryHelper.UserContext = DependencyResolver.Container.GetService<IUserContext>();
    }
}
