using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events
{
	/// <summary>
	/// Defines a event raised when an edits needs to be deleted in the browse view.
	/// </summary>
	public class DeleteAutoSavedEditEvent : PubSubEvent<EditIdEventArgs> { }
}
