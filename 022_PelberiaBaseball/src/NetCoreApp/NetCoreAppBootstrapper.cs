/*
 * Registers the desktop app's services in the shared container, extending each registration step
 * of the base bootstrapper. Each video player is built once per container, and its UI controls are
 * set up before the player is returned. The native control handlers then wrap those same player
 * instances, so every presenter using a token shows that player's single host.
 */
using Avalonia.Controls;
using LightInject;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Bootstrapper;
using Pelberia.Baseball.Controls.Native;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.VideoPlayer.Avalonia;
using Pelberia.Baseball.VideoPlayer.Avalonia.Factories;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Client.Communication.Services;
using Pelberia.Controls.Native;
using Pelberia.Security.IdentityServer;
using Pelberia.Security.IdentityServer.Win2;

namespace Pelberia.Baseball.NetCoreApp
{
    public sealed class NetCoreAppBootstrapper : AppBootstrapperBase
    {
        /// <summary>
        /// Adds what the sign-in runs on here: the system events service and the sign-in dialog.
        /// </summary>
        protected override void RegisterAppServices()
        {
            base.RegisterAppServices();

            AppContainer.Current.RegisterSingleton<ISystemService, NetCoreAppSystemService>();
            // The singleton here is the factory delegate itself, so each call to it creates a new
            // dialog.
            AppContainer.Current.RegisterSingleton<Func<ILoginModalBrowserDialog>>(() => () => new IdentityLoginDialogWin(1.0));
        }

        protected override void RegisterEditorIntegration()
        {
            base.RegisterEditorIntegration();

            // The configuration provider is resolved only when this factory runs, not at
            // registration time.
            AppContainer.Current.RegisterSingleton<IEditorCommunicationService>(() =>
            {
                var configurationProvider = AppContainer.Current.GetInstance<IConfigurationProvider>();

                return new EditorCommunicationService(configurationProvider.EditorUriScheme);
            });
        }

        protected override void RegisterVideoHandlers()
        {
            AppContainer.Current.RegisterSingleton<IFFMEVideoPlayerFactory, FFMEVideoPlayerFactory>();
            
            AppContainer.Current.Container.Register<IMultiAngleVideoPlayer>((factory) =>
            {
                var player = factory.Create<MultiAnglesVideoPlayerFacade>();
                // InitUIControls runs before the player is handed out, so every consumer, the
                // handlers below included, gets a player whose controls are ready.
                player.InitUIControls();
                return player;
            }, new LightInject.PerContainerLifetime());

            AppContainer.Current.Container.Register<ISideBySideVideoPlayer>((factory) =>
            {
                var player = factory.Create<SideBySidePlayerVideoPlayerFacade>();
                player.InitUIControls();
                return player;
            }, new LightInject.PerContainerLifetime());
        }

        protected override void RegisterNativeControlHandlers()
        {
            var handlerService = AppContainer.Current.GetInstance<INativeControlHandlerService>();
            
            // Both tokens use the NativeVideoPresenter type and differ only by name. Each handler
            // casts its player to IUIMultiAngleVideoPlayerFacade to reach VideoHost.
            var multiAngleToken = handlerService.CreateToken(typeof(NativeVideoPresenter), "nativeVideoControl");
            handlerService.RegisterHandler(multiAngleToken, (w, c, t) => new VideoControlHandler(t, (IUIMultiAngleVideoPlayerFacade)AppContainer.Current.GetInstance<IMultiAngleVideoPlayer>()));
            
            var sideBySideToken = handlerService.CreateToken(typeof(NativeVideoPresenter), "nativeSideBySideVideoControl");
            handlerService.RegisterHandler(sideBySideToken, (w, c, t) => new VideoControlHandler(t, (IUIMultiAngleVideoPlayerFacade)AppContainer.Current.GetInstance<ISideBySideVideoPlayer>()));
        }
    }
}
