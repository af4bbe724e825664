/*
 * Exposes a fixed set of application-wide services as properties, each resolved from the
 * dependency injection container on read rather than passed to the constructor. Every property
 * hands its own Lazy field by reference to the container's GetServiceOrDefaultLazy, so that helper
 * can store into the field. Nothing else assigns these fields, so they start as null. Callers hold
 * one broker and pay only for the services they actually read.
 */
using Pelberia.Editor.Infrastructure.Composition;
using System;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Client;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Brokers
{
    public class AppBroker(IDependencyInjectionContainer container)
    {
        private readonly IDependencyInjectionContainer _container = container;

        /// <summary>
        /// These fields stay unassigned here and are passed by ref to the container helper, which
        /// may store into them; a readonly field could not be passed by ref outside the
        /// constructor.
        /// </summary>
        private Lazy<IApplication> _application;
        private Lazy<IClipboardProvider> _clipboardProvider;
        private Lazy<ActivePanelManager> _activePanelManager;
        private Lazy<IDispatcher> _dispatcher;
        private Lazy<IInfoDialogProvider> _infoDialogProvider;
        private Lazy<IInfoBubbleProvider> _infoBubbleProvider;
        private Lazy<IAppActionService> _appActionService;
        private Lazy<IAppActionToolTipProvider> _appActionToolTipProvider;
        private Lazy<IPaneService> _paneService;
        private Lazy<ISystemNotificationService> _systemNotificationService;
        private Lazy<ISessionPlaybackRatePreference> _sessionPlaybackRatePreference;

        /// <summary>
        /// Constructing the broker only stores the container, so no service is touched until a
        /// property like this one is read.
        /// </summary>
        public IApplication Application => _container.GetServiceOrDefaultLazy(ref _application);
        
        public IClipboardProvider ClipboardProvider => _container.GetServiceOrDefaultLazy(ref _clipboardProvider);

        public ActivePanelManager ActivePanelManager => _container.GetServiceOrDefaultLazy(ref _activePanelManager);

        public IDispatcher Dispatcher => _container.GetServiceOrDefaultLazy(ref _dispatcher);

        public IInfoDialogProvider InfoDialogProvider => _container.GetServiceOrDefaultLazy(ref _infoDialogProvider);

        public IInfoBubbleProvider InfoBubbleProvider => _container.GetServiceOrDefaultLazy(ref _infoBubbleProvider);

        public IAppActionService AppActionService => _container.GetServiceOrDefaultLazy(ref _appActionService);
        
        public IAppActionToolTipProvider AppActionToolTipProvider => _container.GetServiceOrDefaultLazy(ref _appActionToolTipProvider);

        public IPaneService PaneService => _container.GetServiceOrDefaultLazy(ref _paneService);

        public ISystemNotificationService SystemNotificationService => _container.GetServiceOrDefaultLazy(ref _systemNotificationService);

        public ISessionPlaybackRatePreference SessionPlaybackRatePreference => _container.GetServiceOrDefaultLazy(ref _sessionPlaybackRatePreference);
    }
}
