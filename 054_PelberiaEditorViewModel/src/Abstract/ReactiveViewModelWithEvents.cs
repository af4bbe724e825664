using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.ViewModel.Abstract;

/// <summary>
/// A reactive view model that raises and listens to application events through the event manager.
/// </summary>
public abstract class ReactiveViewModelWithEvents(IEventManager eventManager) : ReactiveViewModel
{
    protected IEventManager EventManager { get; } = eventManager;
}
