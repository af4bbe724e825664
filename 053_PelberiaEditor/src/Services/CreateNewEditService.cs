using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Services;

/// <summary>
/// Turns a new-edit request from the menus and panels into the create-edit event; the request
/// carries the type, files and placement the new edit needs, so it is passed on as it is.
/// </summary>
public class CreateNewEditService : ServiceWithEvents
{
    public CreateNewEditService(IEventManager eventManager) : base(eventManager)
    {
        Subscribe<NewEditRequestEvent, EditDataEventArgs>(
            args => EventsManager.Raise<CreateNewEditEvent, EditDataEventArgs>(args));
    }
}
