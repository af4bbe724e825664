using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events
{
	/// <summary>
	/// Defines a PubSub event for propagating the fact that we fetched several edit states for the current browsable.
	/// </summary>
	public class FetchedEditsEvent : PubSubEvent<EditStatesEventArgs> { }
}
