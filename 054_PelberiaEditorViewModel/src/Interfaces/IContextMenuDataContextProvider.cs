/*
 * Supplies the object used as a context menu's data context.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IContextMenuDataContextProvider
    {
        object GetDataContext();
    }
}
