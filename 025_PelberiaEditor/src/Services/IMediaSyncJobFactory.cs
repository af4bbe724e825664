/*
 * Creates a media sync job for syncable reference-type content, with an optional Guid job id.
 */
using Pelberia.Client.Media;
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Services;

public interface IMediaSyncJobFactory
{
    MediaSyncJob Create<TContent>(TContent content, Guid? jobId = null) where TContent : class, ISyncableContent;
}
