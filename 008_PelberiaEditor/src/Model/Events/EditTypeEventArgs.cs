/*
 * Payload with an optional edit type; the parameterless constructor leaves it null.
 */
using LanvaLix.Editor;
using System;

namespace Pelberia.Editor.Model.Events;

public class EditTypeEventArgs : EventArgs
{
    public EditType? EditType { get; set; }

    public EditTypeEventArgs()
    {

    }
    public EditTypeEventArgs(EditType? editType)
    {
        EditType = editType;
    }
}
