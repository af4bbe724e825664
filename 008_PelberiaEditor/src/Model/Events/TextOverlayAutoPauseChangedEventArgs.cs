/*
 * Payload carrying whether text overlay auto-pause is enabled; it is settable after construction.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class TextOverlayAutoPauseChangedEventArgs : EventArgs
{
    public bool AutoPauseEnabled { get; set; }

    public TextOverlayAutoPauseChangedEventArgs(bool autoPauseEnabled)
    {
        AutoPauseEnabled = autoPauseEnabled;
    }
}
