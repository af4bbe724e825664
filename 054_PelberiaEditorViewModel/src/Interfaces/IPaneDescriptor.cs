/*
 * Returns the panel descriptor of the implementing pane.
 */
using Pelberia.Editor.Model;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IPaneDescriptor
	{
        PanelDescriptor GetDescriptor();
    }
}
