/*
 * Chooses what is created from a selection, either a timeline or a custom edit.
 */
namespace Pelberia.Editor.Model.Enums;

public enum CreateEditWithSelectionAction
{
    CreateTimeline,
    CreateCustomEdit
}
