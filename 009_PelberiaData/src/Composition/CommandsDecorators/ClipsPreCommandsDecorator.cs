/*
 * Runs visitors over clip states before each command reaches the wrapped commands, and awaits the
 * inner call only after every visit succeeds. Create, Update and SetIsFlagged visit each clip with
 * the clip visitor, and CreateImageSlide also applies the slide visitor. Reorder and Delete carry
 * only ids and an order map, so they are forwarded without visits.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.CommandsDecorators;

class ClipsPreCommandsDecorator : IDataClipsCommands
{
    private readonly IDataClipsCommands _decoratedCommands;
    private readonly IArgumentVisitor<CustomerClipState> _clipVisitor;
    private readonly IArgumentVisitor<CustomerClipState> _slideClipVisitor;

    public ClipsPreCommandsDecorator(
        IDataClipsCommands decoratedCommands, 
        IArgumentVisitor<CustomerClipState> clipVisitor,
        IArgumentVisitor<CustomerClipState> slideClipVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _clipVisitor = clipVisitor;
        _slideClipVisitor = slideClipVisitor;
    }

    public async Task Create(CustomerClipState clip)
    {
        _clipVisitor.Visit(clip);
        await _decoratedCommands.Create(clip);
    }

    public async Task Create(IEnumerable<CustomerClipState> clips)
    {
        // Every clip is visited before the batch is forwarded. A throw from the visitor ends the
        // method before the wrapped Create is called and leaves the returned task faulted.
        foreach (var clip in clips)
        {
            _clipVisitor.Visit(clip);
        }
        await _decoratedCommands.Create(clips);
    }
    public async Task CreateImageSlide(CustomerClipState clip, string fullName, Stream imageData)
    {
        _clipVisitor.Visit(clip);
        // The general clip visitor runs first and the slide visitor second, so the slide visitor
        // gets the clip after the general one has handled it.
        _slideClipVisitor.Visit(clip);
        
        await _decoratedCommands.CreateImageSlide(clip, fullName, imageData);
    }

    public async Task Update(IEnumerable<CustomerClipState> clips)
    {
        foreach (var clip in clips)
        {
            _clipVisitor.Visit(clip);
        }

        await _decoratedCommands.Update(clips);
    }

    public async Task Reorder(string editId, IDictionary<string, uint> clipsOrder)
    {
        await _decoratedCommands.Reorder(editId, clipsOrder);
    }

    public async Task SetIsFlagged(IEnumerable<CustomerClipState> clips, bool isFlagged)
    {
        foreach (var clip in clips)
        {
            _clipVisitor.Visit(clip);
        }

        await _decoratedCommands.SetIsFlagged(clips, isFlagged);
    }

    public async Task Delete(IEnumerable<string> clipIds)
    {
        await _decoratedCommands.Delete(clipIds);
    }
}
