/*
 * Payload holding whether the live preview window is open, fixed at construction.
 */
using System;

namespace Pelberia.Editor.Model.Events;
public class ToggleLivePreviewWindowEventArgs : EventArgs
{
    public ToggleLivePreviewWindowEventArgs(bool isOpen)
    {
        IsOpen = isOpen;
    }
    public bool IsOpen { get; }
}
