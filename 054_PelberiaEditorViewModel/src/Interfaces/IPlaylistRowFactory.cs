/*
 * Builds clip row view models in two ways: from an edit id and created row specs, or from an
 * existing clip state and its edit.
 */
using Pelberia.Data;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IPlaylistRowFactory
	{
        CustomerClipRowBaseViewModel Create(string editId, CreatedContentRow clipSpecs);

        CustomerClipRowBaseViewModel Create(CustomerClipState clip, CustomerEditState edit);
    }
}
