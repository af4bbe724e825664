/*
 * Payload holding whether the sport selection dialog is open.
 */
using System;

namespace Pelberia.Editor.Model.Events;
public class SelectSportDialogEventArgs : EventArgs
{
    public SelectSportDialogEventArgs(bool isOpen)
    {
        IsOpen = isOpen;
    }
    public bool IsOpen { get; }
}
