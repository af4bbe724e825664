/*
 * Tracks player placement: a full-screen navigation flag, placement info and view mode. Offers
 * dock, undock and view mode setters, with events for placement and view mode changes.
 */
namespace Pelberia.Editor.Services
{
    public interface IMediaPlayerPlacementService
    {
        bool IsFullScreenNavigation { get; }
        PlayerPlacementInfo Position { get; }
        AppViewMode ViewMode { get; }

        void Dock();
        void Undock();
        void SetViewMode(AppViewMode viewMode);

        event Action PlacementChanged;
        /// <summary>
        /// The view mode event is nullable, unlike PlacementChanged.
        /// </summary>
        event EventHandler<ViewModeChangedEventArgs>? ViewModeChanged;
    }
}
