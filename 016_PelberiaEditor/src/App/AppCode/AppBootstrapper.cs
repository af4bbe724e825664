/*
 * Fills the shared dependency container with constants for the application instance, its storage,
 * the storage locator, a dispatcher and a message-box callback, and separately starts the
 * cross-platform and source-manager services and sets up the full-screen handler. ApplicationMac
 * reaches these two steps through InitializeBootstrapper and StartRootServices.
 */
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.App.Services;
using Pelberia.Editor.Avalonia.Mac.Services;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.App.AppCode;

public static class AppBootstrapper
{
    #region Start

    public static void StartRootServices()
    {
        DependencyResolver.Container.StartCrossPlatformServices();
        DependencyResolver.Container.StartSourceManagerServices();
        // The full-screen handler is resolved from the same container that the service start calls
        // above work on.
        DependencyResolver.Get<MacOsWindowFullScreenHandler>()
            .Setup();
    }

    #endregion

#pragma warning disable CA1422
    public static void Initialize(
        IApplication appInsance,
        IStorageLocator storageLocator)
    {
        // Every registration below uses Constant, so the container keeps one value for each token.
        var container = DependencyResolver.Container;

        container.RegisterToken(_ => storageLocator, SplatRegistrationType.Constant);
        container.RegisterToken(_ => appInsance, SplatRegistrationType.Constant);
        container.RegisterToken(_ => appInsance.Storage, SplatRegistrationType.Constant);
        container.RegisterToken(_ => new WindowsDispatcher(), SplatRegistrationType.Constant);

        container.RegisterToken(
            _ =>
            {
                // The registered constant is a delegate taking header and message. It looks up
                // IEventManager from the container on each call, not at registration. It then
                // hands the text to RaiseWhenUILoaded as an ApplicationMessageBoxEvent.
                return (string header, string message) =>
                {
                    container.GetService<IEventManager>()
                        .RaiseWhenUILoaded<ApplicationMessageBoxEvent, ApplicationMessageBoxEventArgs>(new ApplicationMessageBoxEventArgs
                        {
                            Message = message,
                            Header = header
                        });
                };
            },
            SplatRegistrationType.Constant);
    }
#pragma warning restore CA1422
}
