/*
 * Reads editor clips and slide images from the offline permanent stores, using one store for clip
 * entities and one for raw slide bytes, both created in the constructor. Clip entities are either
 * unwrapped or converted into CustomerClipState models. Invitation clips are not available in this
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalClipsProvider : IDataClipsProvider
{
    private readonly IPermanentStore<EditorClipEntity> _clipsStore;
    private readonly IPermanentStore<SlideDataEntity> _slideStore;
    
    public LocalClipsProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _clipsStore = permanentStoreFactory.CreateEditorClipStore();
        _slideStore = permanentStoreFactory.CreateSlideDataStore();
    }

    public async Task<CustomerClip?> GetClip(string clipId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        var entity = await _clipsStore.GetAsync(clipId, cancellation);
        // A missing entity yields null rather than an exception.
        return entity?.CustomerClip; 
    }

    public async Task<IEnumerable<CustomerClipState>> GetClips(string editId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        var expression = new ExpressionBuilder<EditorClipEntity>()
            .When(editId, c => c.CustomerClip.Edit.Id == editId)
            .Build();
        var clipEntities = await _clipsStore.QueryAsync(expression, cancellation);
        // Each stored entity is converted through ToModel and wrapped in a new CustomerClipState.
        // Select is deferred, so the conversion runs only when the caller enumerates the result.
        return clipEntities.Select(clipEntity => new CustomerClipState(clipEntity.ToModel()));
    }

    public Task<IEnumerable<CustomerClipState>> GetInvitationClips(string inviteId, CancellationToken cancellation = default)
    {
        // Cancellation is checked first, so a cancelled token raises OperationCanceledException
        // instead of the offline-mode exception.
        cancellation.ThrowIfCancellationRequested();
        throw new NotSupportedInOfflineModeException("Sharing invitation is not supported in offline mode", nameof(GetInvitationClips));
    }

    public async Task<byte[]?> GetSlide(Guid imageId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // Slides are keyed by the string form of the image Guid.
        var dataEntity = await _slideStore.GetAsync(imageId.ToString(), cancellation).ConfigureAwait(false);
        return dataEntity?.Data;
    }
}
