/*
 * Defines a provider that says whether it handles a sync job, then processes it or reverts it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Media.Interfaces;

public interface IMediaSyncProvider
{
    bool CanHandle(MediaSyncJob jobType);
    Task ProcessAsync(MediaSyncJob job, CancellationToken token);
    Task RevertAsync(MediaSyncJob job);
}
