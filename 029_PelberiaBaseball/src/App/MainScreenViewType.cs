/*
 * Screens the main view can show. None is ApplicationState's default and is left out of its
 * ToString.
 */
namespace Pelberia.Baseball.App;

public enum MainScreenViewType
{
    None, LogIn, Logger, GameSelection, Import, Sync, Transfer, Management, MergePlayers, Practice, AddEditPractice,
    Shared
}
