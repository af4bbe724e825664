/*
 * Delegates each text overlay write and, once it has completed, passes the affected overlay state
 * to a visitor. A failed inner call skips the visit. Image additions are forwarded without any
 * visit.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Entities;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.CommandsDecorators;

internal class TextOverlaysCommandsDecorator : ITextOverlaysCommands
{
    private readonly ITextOverlaysCommands _decoratedCommands;
    private readonly IArgumentVisitor<TextOverlayState> _textOverlayVisitor;

    public TextOverlaysCommandsDecorator(ITextOverlaysCommands decoratedCommands, IArgumentVisitor<TextOverlayState> textOverlayVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _textOverlayVisitor = textOverlayVisitor;
    }

    public async Task Create(TextOverlayState textOverlay)
    {
        await _decoratedCommands.Create(textOverlay);
        _textOverlayVisitor.Visit(textOverlay);
    }

    public async Task Create(IEnumerable<TextOverlayState> textOverlays)
    {
        await _decoratedCommands.Create(textOverlays);
        // Visits happen only after the whole batch has been stored, one per overlay in enumeration
        // order.
        foreach (var textOverlay in textOverlays)
        {
            _textOverlayVisitor.Visit(textOverlay);
        }
    }

    public async Task Update(TextOverlayState textOverlay)
    {
        await _decoratedCommands.Update(textOverlay);
        _textOverlayVisitor.Visit(textOverlay);
    }

    public async Task Delete(string id)
    {
        await _decoratedCommands.Delete(id);
        // Deletion is reported as a new state wrapping a TextOverlay with only Id set, so visitors
        // receive the id and default values for every other member.
        _textOverlayVisitor.Visit(new TextOverlayState(new TextOverlay
        {
            Id = id,
        }));
    }

    public async Task AddImage(ImageOverlayEntity imageOverlay)
    {
        await _decoratedCommands.AddImage(imageOverlay);
    }
}
