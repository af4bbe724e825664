/*
 * Declares asynchronous lookups of countries and of per-sport angles. Only the angle read takes a
 * syncToOffline flag, and it defaults to false.
 */
using LanvaLix.Assets;
using LanvaLix.Config;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IMetadataDataProvider
    {
        Task<IEnumerable<Country>> GetCountries(CancellationToken cancellation = default);

        Task<IEnumerable<Angle>> GetAngles(string sportId, bool syncToOffline = false, CancellationToken cancellation = default);
    }
}
