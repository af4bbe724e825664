/*
 * Payload carrying loaded text overlay settings as one string that is settable after construction.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class TextOverlaySettingsLoadedEventArgs : EventArgs
{
    public string TextOverlaySettings {  get; set; }

    public TextOverlaySettingsLoadedEventArgs(string textOverlaySettings)
    {
        TextOverlaySettings = textOverlaySettings;
    }
}
