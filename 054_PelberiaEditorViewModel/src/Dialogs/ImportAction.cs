/*
 * Lists three import outcomes: import only, create a timeline, or create a custom edit.
 */
namespace Pelberia.Editor.ViewModel.Dialogs
{
	public enum ImportAction
	{
		ImportOnly,
		CreateTimeline,
		CreateCustomEdit
	}
}
