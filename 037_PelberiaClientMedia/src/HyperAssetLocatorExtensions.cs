/*
 * Resolves a single asset lookup by wrapping it in a one-element collection for the locator's
 * batch ResolveAsync, returning the first map or null when none comes back.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Media.Primitives;

namespace Pelberia.Client.Media
{
    public static class HyperAssetLocatorExtensions
    {
        public static async Task<HyperAssetMap?> ResolveOneAsync(this IHyperAssetLocator locator, IAssetLookup assetLoc, bool invalidate = false, CancellationToken token = default)
        {
            var mapList = await locator.ResolveAsync([assetLoc], invalidate, token).ConfigureAwait(false);
            return mapList.FirstOrDefault();
        }
    }
}
