/*
 * Lowers the cache-clearing period from 180 days to 30, but only when the stored value is exactly
 * 180. When it changes the value, it saves the general options itself. It returns true either way,
 * so the processor records it as applied and later runs skip it.
 */
using System.Threading.Tasks;
using Serilog;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Configuration;

public class SetClearCacheAfterDaysTo30InternalIntervention(IUserConfigurationService userConfigurationService)
    : IInternalIntervention
{
    public InternalInterventionKind Kind => InternalInterventionKind.SetClearCacheAfterDays;

    public async Task<bool> Execute()
    {
        Log.Logger.Debug("Internal intervention {Kind}", Kind);
        var clearCacheAfterDays = userConfigurationService.Options.Current.GeneralOptions.ClearCacheAfterDays;
        Log.Logger.Information("Internal intervention {Kind}: current ClearCacheAfterDays {Days}", Kind, clearCacheAfterDays);
        // For example, a stored value of 90 stays 90, while 180 becomes 30.
        if (clearCacheAfterDays == 180)
        {
            userConfigurationService.Options.Current.Update(x => { x.ClearCacheAfterDays = 30; });
            await userConfigurationService.SaveGeneralOptions();
            Log.Logger.Information("Internal intervention {Kind}: ClearCacheAfterDays is 6 months, changing to 1 month", Kind);
        }
        else
        {
            Log.Logger.Information("Internal intervention {Kind}: ClearCacheAfterDays is not 6 months, not changing", Kind);
        }

        return true;
    }
}
