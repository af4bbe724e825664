/*
 * Runs one visitor over each local capture event before it is created or updated, then delegates
 * to the wrapped commands. A batch is visited in full first, so a visitor exception on any item
 * stops the call before the inner command runs. The methods are not async, so that exception is
 * thrown directly instead of being returned as a faulted Task.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.CommandsDecorators;

internal class LocalCaptureEventsPreCommandsDecorator : IDataLocalCaptureEventsCommands
{
    private readonly IDataLocalCaptureEventsCommands _decoratedCommands;
    private readonly IArgumentVisitor<LocalCaptureEvent> _localCaptureEventCreateVisitor;

    public LocalCaptureEventsPreCommandsDecorator(IDataLocalCaptureEventsCommands decoratedCommands, IArgumentVisitor<LocalCaptureEvent> localCaptureEventCreateVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _localCaptureEventCreateVisitor = localCaptureEventCreateVisitor;
    }

    public Task Create(LocalCaptureEvent localCaptureEvent)
    {
        _localCaptureEventCreateVisitor.Visit(localCaptureEvent);

        return _decoratedCommands.Create(localCaptureEvent);
    }

    public Task Create(IEnumerable<LocalCaptureEvent> localCaptureEvents)
    {
        foreach (var localCaptureEvent in localCaptureEvents)
        {
            _localCaptureEventCreateVisitor.Visit(localCaptureEvent);
        }

        return _decoratedCommands.Create(localCaptureEvents);
    }

    /// <summary>
    /// Update reuses the visitor that Create uses, so any check it makes applies to updates as
    /// well.
    /// </summary>
    public Task Update(LocalCaptureEvent localCaptureEvent)
    {
        _localCaptureEventCreateVisitor.Visit(localCaptureEvent);

        return _decoratedCommands.Update(localCaptureEvent);
    }
}
