/*
 * Groups user-scoped context services and layout options behind properties, in the same way as the
 * application broker. Each property resolves from the dependency injection container through
 * GetServiceOrDefaultLazy, with its own Lazy field passed by ref.
 */
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model.Services.Interfaces;
using System;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.ViewModel.Main;

namespace Pelberia.Editor.ViewModel.Brokers
{
    public class ContextBroker(IDependencyInjectionContainer container)
    {
        private readonly IDependencyInjectionContainer _container = container;

        /// <summary>
        /// These start as null and are assigned only through the ref argument to the container
        /// helper, so they cannot be readonly.
        /// </summary>
        private Lazy<IUserContext> _userContext;
        private Lazy<IOptionsProvider> _optionsProvider;
        private Lazy<IUserConfigurationService> _userConfigurationService;
        private Lazy<LayoutOptionsViewModel> _layoutOptions;
        private Lazy<IScopeAccessProvider> _scopeAccess;

        public IUserContext UserContext => _container.GetServiceOrDefaultLazy(ref _userContext);

        public IOptionsProvider OptionsProvider => _container.GetServiceOrDefaultLazy(ref _optionsProvider);

        public IUserConfigurationService UserConfigurationService => _container.GetServiceOrDefaultLazy(ref _userConfigurationService);

        public LayoutOptionsViewModel LayoutOptions => _container.GetServiceOrDefaultLazy(ref _layoutOptions);

        public IScopeAccessProvider ScopeAccess => _container.GetServiceOrDefaultLazy(ref _scopeAccess);
    }
}
