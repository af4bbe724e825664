/*
 * Exposes the context menu items for an add menu.
 */
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IAddMenuProvider
    {
        IEnumerable<ContextMenuItemViewModel> AddMenuItems { get; }
    }
}
