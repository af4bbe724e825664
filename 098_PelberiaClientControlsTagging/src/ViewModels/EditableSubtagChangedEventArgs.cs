/*
 * Event data for a changed editable subtag, carrying the value before the change and the value
 * after it.
 */
using System;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class EditableSubtagChangedEventArgs : EventArgs
{
    public string OldValue { get; }
    public string NewValue { get; }

    public EditableSubtagChangedEventArgs(string oldValue, string newValue)
    {
        OldValue = oldValue;
        NewValue = newValue;
    }
}
