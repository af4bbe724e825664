/*
 * Payload pairing an edit type with the selected folder id; both are fixed at construction.
 */
using LanvaLix.Editor;
using System;

namespace Pelberia.Editor.Model.Events;

public class SelectedFolderEventArgs : EventArgs
{
    public EditType EditType { get; }
    public string SelectedFolderId { get; }

    public SelectedFolderEventArgs(EditType editType, string selectedFolderId)
    {
        EditType = editType;
        SelectedFolderId = selectedFolderId;
    }
}
