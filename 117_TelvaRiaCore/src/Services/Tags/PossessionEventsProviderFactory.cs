/*
 * Resolves a possession events provider from the Splat service locator on each request.
 */
using Splat;

namespace TelvaRia.Core.Services.Tags;

public class PossessionEventsProviderFactory : IPossessionEventsProviderFactory
{
    public IPossessionEventsProvider GetPossessionEventsProvider()
    {
        return Locator.Current.GetService<IPossessionEventsProvider>();
    }
}
