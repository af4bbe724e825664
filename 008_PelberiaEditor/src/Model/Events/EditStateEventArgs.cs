/*
 * Payload wrapping a single customer edit state that is settable at any time.
 */
using Pelberia.Data;
using System;

namespace Pelberia.Editor.Model.Events;

public class EditStateEventArgs : EventArgs
{
    public CustomerEditState Edit { get; set; }
}
