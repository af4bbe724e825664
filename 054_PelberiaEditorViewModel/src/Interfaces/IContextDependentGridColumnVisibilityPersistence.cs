/*
 * Stores whether a grid column, named by its header, is visible.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IContextDependentGridColumnVisibilityPersistence
	{
        void SetColumnVisibility(string header, bool isVisible);
    }
}
