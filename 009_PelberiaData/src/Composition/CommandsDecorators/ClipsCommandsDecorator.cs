/*
 * Forwards clip commands to the wrapped commands and then reports them to two visitors. One
 * visitor receives clip states, and the other receives CustomerClipOperation values that describe
 * adds, deletes and reorders. The wrapped task is not awaited, so the visitors run as soon as the
 * call returns its task, possibly before the operation finishes and whatever its outcome. The same
 * task is handed back for the caller to await.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.CommandsDecorators;

class ClipsCommandsDecorator : IDataClipsCommands
{
    private readonly IDataClipsCommands _decoratedCommands;
    private readonly IArgumentVisitor<CustomerClipState> _clipVisitor;
    /// <summary>
    /// This is null when the two-argument constructor is used, and every use goes through ?. so
    /// arrangement reporting is then skipped.
    /// </summary>
    private readonly IArgumentVisitor<CustomerClipOperation> _clipArrangementVisitor;

    public ClipsCommandsDecorator(IDataClipsCommands decoratedCommands, IArgumentVisitor<CustomerClipState> clipVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _clipVisitor = clipVisitor;
    }

    public ClipsCommandsDecorator(
        IDataClipsCommands decoratedCommands, 
        IArgumentVisitor<CustomerClipState> clipVisitor,
        IArgumentVisitor<CustomerClipOperation> clipArrangementVisitor) : this(decoratedCommands, clipVisitor)
    {
        _clipArrangementVisitor = clipArrangementVisitor;
    }

    public Task Create(CustomerClipState clip)
    {
        // Create reports only an Add operation and does not call the clip visitor, unlike
        // CreateImageSlide, which calls both visitors.
        var res = _decoratedCommands.Create(clip);
        _clipArrangementVisitor?.Visit(CustomerClipOperation.Add([clip]));

        return res;
    }

    public Task Create(IEnumerable<CustomerClipState> clips)
    {
        var res = _decoratedCommands.Create(clips);
        // ToArray enumerates clips again to build the array for the Add operation.
        _clipArrangementVisitor?.Visit(CustomerClipOperation.Add(clips.ToArray()));

        return res;
    }

    public Task CreateImageSlide(CustomerClipState clip, string fullName, Stream imageData)
    {
        var res = _decoratedCommands.CreateImageSlide(clip, fullName, imageData);
        _clipVisitor.Visit(clip);
        _clipArrangementVisitor?.Visit(CustomerClipOperation.Add([clip]));

        return res;
    }

    public Task Update(IEnumerable<CustomerClipState> clips)
    {
        var res = _decoratedCommands.Update(clips);

        foreach (var clip in clips)
        {
            _clipVisitor.Visit(clip);
        }

        return res;
    }

    public Task Delete(IEnumerable<string> clipIds)
    {
        var res = _decoratedCommands.Delete(clipIds);
        _clipArrangementVisitor?.Visit(CustomerClipOperation.Delete(clipIds.ToArray()));

        return res;
    }

    public Task Reorder(string editId, IDictionary<string, uint> clipsOrder)
    {
        var res = _decoratedCommands.Reorder(editId , clipsOrder);
        // The same clipsOrder dictionary that was passed to the wrapped Reorder is placed in the
        // operation.
        _clipArrangementVisitor?.Visit(CustomerClipOperation.Reorder(editId, clipsOrder));

        return res;
    }

    public Task SetIsFlagged(IEnumerable<CustomerClipState> clips, bool isFlagged)
    {
        var res = _decoratedCommands.SetIsFlagged(clips, isFlagged);
        foreach (var clip in clips)
        {
            _clipVisitor.Visit(clip);
        }

        return res;
    }
}
