/*
 * Remembers which clip ids have been deleted through this instance and keeps updates for them from
 * reaching the wrapped commands. Delete passes ids through Tap with MarkClipAsDeleted, and Create
 * passes clips with MarkClipAsAlive. Update forwards only clips whose id is not in the set, and
 * the other commands are forwarded unchanged.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Utils;
using LanvaLix;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.CommandsDecorators;

class DeletedClipsCommandsDecorator : IDataClipsCommands
{
    private readonly IDataClipsCommands _decoratedCommands;
    /// <summary>
    /// This is per-instance state, so it covers only commands sent through this decorator.
    /// CreateImageSlide does not touch it.
    /// </summary>
    private readonly HashSet<string> _deletedClips = new();

    public DeletedClipsCommandsDecorator(IDataClipsCommands decoratedCommands)
    {
        _decoratedCommands = decoratedCommands;
    }

    public Task Create(CustomerClipState clip)
        => _decoratedCommands.Create(clip.TapObject(MarkClipAsAlive));

    public Task Create(IEnumerable<CustomerClipState> clips)
        => _decoratedCommands.Create(clips.Tap(MarkClipAsAlive).ToImmutableArray());

    public Task CreateImageSlide(CustomerClipState clip, string fullName, Stream imageData)
        => _decoratedCommands.CreateImageSlide(clip, fullName, imageData);

    public Task Update(IEnumerable<CustomerClipState> clips)
        => _decoratedCommands.Update(clips.Where(IsClipAlive));

    public Task Delete(IEnumerable<string> clipIds)
        => _decoratedCommands.Delete(clipIds.Tap(MarkClipAsDeleted).ToImmutableArray());

    public Task Reorder(string editId, IDictionary<string, uint> clipsOrder)
        => _decoratedCommands.Reorder(editId, clipsOrder);

    public Task SetIsFlagged(IEnumerable<CustomerClipState> clips, bool isFlagged)
        => _decoratedCommands.SetIsFlagged(clips, isFlagged);


    private void MarkClipAsDeleted(string clipId) => _deletedClips.Add(clipId);
    private void MarkClipAsAlive(CustomerClipState clip) => _deletedClips.Remove(clip.Data.CustomerClip.Id);
    private bool IsClipAlive(CustomerClipState clip) => !_deletedClips.Contains(clip.Data.CustomerClip.Id);
}
