/*
 * Supplies an enumerable of media sync providers.
 */
using Pelberia.Client.Media.Interfaces;

namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IMediaSyncProviderFactory
    {
        IEnumerable<IMediaSyncProvider> GetProviders();
    }
}
