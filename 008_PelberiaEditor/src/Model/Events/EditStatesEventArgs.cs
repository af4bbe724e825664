/*
 * Payload holding the array of edit states passed to the constructor, read-only afterwards.
 */
using Pelberia.Data;
using LanvaLix.Editor;
using System;

namespace Pelberia.Editor.Model.Events;

public class EditStatesEventArgs : EventArgs
{
    public EditStatesEventArgs(CustomerEditState[] edits)
    {
        Edits = edits;
    }

    public CustomerEditState[] Edits { get;}
}
