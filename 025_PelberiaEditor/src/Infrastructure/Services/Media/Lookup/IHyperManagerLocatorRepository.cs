/*
 * Returns asset info for an asset lookup key.
 */
using Pelberia.Client.Media;

namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup
{
    public interface IHyperManagerLocatorRepository
    {
        IAssetInfo Get(IAssetLookup asset);
    }
}
