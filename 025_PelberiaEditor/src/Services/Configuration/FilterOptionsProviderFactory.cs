/*
 * Hands out filter-operator option providers, each bound to one presentation view, that all read
 * from the shared user configuration service. A provider keeps only the service and its view.
 * Every read of Current looks the options up again, so it reflects configuration changes made
 * after the provider was created.
 */
using System;
using Pelberia.Controls;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Configuration;

public sealed class FilterOptionsProviderFactory : IFilterOptionsProviderFactory
{
    private readonly IUserConfigurationService _userConfiguration;

    public FilterOptionsProviderFactory(IUserConfigurationService userConfiguration)
    {
        _userConfiguration = userConfiguration ?? throw new ArgumentNullException(nameof(userConfiguration));
    }

    public IFilterOptionsProvider ForView(PresentationViewType view)
    {
        return new ViewFilterOptionsProvider(_userConfiguration, view);
    }

    private sealed class ViewFilterOptionsProvider : IFilterOptionsProvider
    {
        private readonly IUserConfigurationService _userConfiguration;
        private readonly PresentationViewType _view;

        public ViewFilterOptionsProvider(IUserConfigurationService userConfiguration, PresentationViewType view)
        {
            _userConfiguration = userConfiguration;
            _view = view;
        }

        public IFilterOperatorOptions Current
        {
            get
            {
                // A null at any step of the chain (options, current options, filter options)
                // yields null rather than throwing.
                return _userConfiguration.Options?.Current?.FilterOperatorOptions?.ForView(_view);
            }
        }
    }
}
