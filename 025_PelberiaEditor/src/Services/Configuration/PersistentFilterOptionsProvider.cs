/*
 * Exposes the filter operator options of the current user configuration, reading them again on
 * every access so later configuration changes show through.
 */
using System;
using Pelberia.Controls;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Configuration
{
    public class PersistentFilterOptionsProvider : IFilterOptionsProvider
    {
        private readonly IUserConfigurationService _userConfiguration;

        public PersistentFilterOptionsProvider(IUserConfigurationService userConfiguration)
        {
            _userConfiguration = userConfiguration ?? throw new ArgumentNullException(nameof(userConfiguration));
        }

        /// <summary>
        /// Yields null when the options or their current entry is missing.
        /// </summary>
        public IFilterOperatorOptions Current => _userConfiguration?.Options?.Current?.FilterOperatorOptions;
    }
}
