/*
 * Lets a component be given the dialog it belongs to, or null.
 */
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IComponentWithParentDialog
	{
        DialogViewModel? ParentDialog { get; set; }
    }
}
