/*
 * Update checking contract, run in foreground or background, with capability flag.
 */
namespace TelvaRia.Core.Services;

public interface IAutoUpdateService
{
    void CheckForUpdates(bool onBackground);
    bool SupportAutoUpdate { get; }
}
