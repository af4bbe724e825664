/*
 * Exposes the filter operator options held in the user configuration's current options, yielding
 * null when either level is absent.
 */
using Pelberia.Controls;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Services;

internal sealed class PlaylistFilterOptionsProvider(IUserConfigurationService userConfiguration) : IFilterOptionsProvider
{
    private readonly IUserConfigurationService _userConfiguration = userConfiguration ?? throw new ArgumentNullException(nameof(userConfiguration));

    public IFilterOperatorOptions? Current
    {
        get
        {
            // Nothing is cached, so every read reflects whatever configuration is current at that
            // moment.
            return _userConfiguration.Options?.Current?.FilterOperatorOptions;
        }
    }
}
