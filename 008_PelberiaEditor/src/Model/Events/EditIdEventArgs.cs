/*
 * Payload holding a single edit id that remains settable after construction.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class EditIdEventArgs : EventArgs
{
    public string EditId { get; set; }
    public EditIdEventArgs(string editId)
    {
        EditId = editId;
    }
}
