/*
 * Adds a panel and the id of a duplicated source edit to the edit data payload. The base receives
 * null file names and no placement, and Panel stays null until assigned.
 */
using LanvaLix.Editor;

namespace Pelberia.Editor.Model.Events;
public class EditPanelDataEventArgs : EditDataEventArgs
{
    public PanelDescriptor Panel { get; set; }
    public string CreatedAsDuplicateOfEditId { get; }

    public EditPanelDataEventArgs(EditType editType, bool isImportVideo = false, bool isLiveCapture = false, string editId = null, string createdAsDuplicateOfEditId = null)
        : base(editType, isImportVideo, isLiveCapture, editId, null)
    {
        CreatedAsDuplicateOfEditId = createdAsDuplicateOfEditId;
    }
}
