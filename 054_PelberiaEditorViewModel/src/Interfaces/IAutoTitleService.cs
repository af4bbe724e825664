/*
 * Auto-titling contract: one method shows a dialog and returns an Optional result, which may hold
 * no value; the other titles clip rows and can clone them before editing.
 */
using DynamicData.Kernel;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IAutoTitleService
	{
        Task<Optional<AutoTitleEditResult>> ShowAutoTitleDialog(AutoTitleEditParam autoTitleParam, string dialogTitle, bool showCopies);

        Task<bool> TryAutoTile(CustomerClipRowBaseViewModel[] rows, bool cloneBeforeEdit = false);
    }
}
