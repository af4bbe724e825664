/*
 * Chooses the panel a playlist type opens in by default.
 */
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class PlaylistTypeExtensions
    {
        public static PanelPlacement GetDefaultPaneType(this PlaylistType playlistType)
        {
            // The last test needs exactly Preview and Replace with no other flags, while GamePlan
            // matches whenever its flag is set.
            if (playlistType.OpeningModes.HasFlag(PlaylistOpeningModes.GamePlan) ||
                playlistType is TeamSourceEditPlaylistType ||
                playlistType.OpeningModes == (PlaylistOpeningModes.Preview | PlaylistOpeningModes.Replace))
            {
                return PanelPlacement.Sidebar;
            }

            // Read-only otherwise means preview.
            return playlistType.IsReadOnly
                ? PanelPlacement.Preview
                : PanelPlacement.Edit;
        }
    }
}
