/*
 * Checks arguments before writing. Each text overlay state goes through a visitor before create or
 * update, and each image overlay goes through a separate validator before AddImage; then the
 * wrapped commands run. Deletion passes straight through. These methods are async, so a visitor
 * exception comes back as a faulted Task and the inner command is not called.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Entities;

namespace Pelberia.Data.Composition.CommandsDecorators;

internal class TextOverlaysPreCommandsDecorator : ITextOverlaysCommands
{
    private readonly ITextOverlaysCommands _decoratedCommands;
    private readonly IArgumentVisitor<TextOverlayState> _textOverlayVisitor;
    private readonly ArgumentVisitor<ImageOverlayEntity> _imageOverlayIdValidator;

    public TextOverlaysPreCommandsDecorator(ITextOverlaysCommands decoratedCommands, IArgumentVisitor<TextOverlayState> textOverlayVisitor, ArgumentVisitor<ImageOverlayEntity> imageOverlayIdValidator)
    {
        _decoratedCommands = decoratedCommands;
        _textOverlayVisitor = textOverlayVisitor;
        _imageOverlayIdValidator = imageOverlayIdValidator;
    }

    public async Task Create(TextOverlayState textOverlay)
    {
        _textOverlayVisitor.Visit(textOverlay);
        await _decoratedCommands.Create(textOverlay);
    }

    public async Task Create(IEnumerable<TextOverlayState> textOverlays)
    {
        foreach (var textOverlay in textOverlays)
        {
            _textOverlayVisitor.Visit(textOverlay);
        }
        await _decoratedCommands.Create(textOverlays);
    }

    public async Task Update(TextOverlayState textOverlay)
    {
        _textOverlayVisitor.Visit(textOverlay);
        await _decoratedCommands.Update(textOverlay);
    }

    public async Task Delete(string id)
    {
        await _decoratedCommands.Delete(id);
    }

    public async Task AddImage(ImageOverlayEntity imageOverlay)
    {
        _imageOverlayIdValidator.Visit(imageOverlay);
        await _decoratedCommands.AddImage(imageOverlay);
    }
}
