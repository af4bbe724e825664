/*
 * Async form of a context menu provider: the menu items and whether the menu can show both arrive
 * as tasks.
 */
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IContextMenuProviderAsync
    {
        Task<IEnumerable<ContextMenuItemViewModel>> GetMenuItems();
        Task<bool> GetCanShowMenu();
    }
}
