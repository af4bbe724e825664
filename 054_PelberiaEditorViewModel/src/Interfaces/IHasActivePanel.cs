/*
 * Reports whether the implementing object is the active panel.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IHasActivePanel
	{
        bool IsActivePanel { get; }
    }
}
