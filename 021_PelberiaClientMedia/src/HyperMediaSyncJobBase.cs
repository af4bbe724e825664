/*
 * Adds no members; only passes the optional id to MediaSyncJob.
 */
namespace Pelberia.Client.Media;

public class HyperMediaSyncJobBase : MediaSyncJob
{
    public HyperMediaSyncJobBase(Guid? id = null) : base(id)
    {
    }
}
