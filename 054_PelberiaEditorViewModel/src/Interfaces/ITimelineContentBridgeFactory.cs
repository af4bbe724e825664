/*
 * Asynchronously creates a timeline content bridge, generic over item type, for an edit state and
 * a view type.
 */
using Pelberia.Data;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface ITimelineContentBridgeFactory
    {
		Task<ITimelineContentBridge<TItem>> Create<TItem>(CustomerEditState editState, PresentationViewType viewType);
	}
}
