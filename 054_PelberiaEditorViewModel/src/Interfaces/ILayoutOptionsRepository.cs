/*
 * Loads and saves the layout options model.
 */
using Pelberia.Editor.Model.Model.Configuration;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface ILayoutOptionsRepository
	{
		LayoutOptions LoadLayoutOptions();

        void SaveLayoutOptions(LayoutOptions model);
    }
}
