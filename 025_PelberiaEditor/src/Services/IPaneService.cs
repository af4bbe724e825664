/*
 * Manages panel state by panel id: get, get-or-add, save, dock with a placement, undock, and
 * select a presentation view. An event carries the changed panel state.
 */
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Services
{
    public interface IPaneService
    {
        event Action<PanelState> PaneStateChanged;
        /// <summary>
        /// Get and GetOrAdd both return PanelState; only GetOrAdd names adding a missing entry.
        /// </summary>
        PanelState Get(string panelId);
        PanelState GetOrAdd(string panelId);
        void Save(PanelState ps);
        void Dock(string panelId, PanelPlacement panelPlacement);
        void Undock(string panelId);
        
        void Select(string panelId, PresentationViewType viewType);
    }
}
