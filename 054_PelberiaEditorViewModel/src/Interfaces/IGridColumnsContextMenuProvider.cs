/*
 * Builds the context menu items for a grid column chosen by its header.
 */
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IGridColumnsContextMenuProvider
    {
        IEnumerable<ContextMenuItemViewModel> GetMenuItemsForColumn(string columnHeader);
    }
}
