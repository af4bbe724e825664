/*
 * Event types for refreshing edit lists, folder selection, and new-edit requests and creation,
 * each one bound to its own payload type.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events
{
    public class RefreshEditsEvent : PubSubEvent<EditTypeEventArgs>
    {
    }

    public class NewEditRequestEvent : PubSubEvent<EditDataEventArgs>
    {
    }

    public class SelectedFolderChangedEvent : PubSubEvent<SelectedFolderEventArgs>
    {
    }

    public class CreateNewEditEvent : PubSubEvent<EditDataEventArgs>
    {
    }

    public class NewEditCreatedEvent : PubSubEvent<EditPanelDataEventArgs>
    {
    }
}
