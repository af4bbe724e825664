/*
 * Converts editor clips into customer clip row view models, optionally in the context of an edit.
 */
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Services
{
    public interface IContentHelper
    {
        IEnumerable<CustomerClipRowBaseViewModel> GetCustomerClipRowsFromClips(IEnumerable<EditorClip> clips, CustomerEditState edit = null);
    }
}
