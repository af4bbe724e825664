/*
 * Payload and pub-sub event for opening or focusing an edit, optionally at a clip, with autoplay,
 * a playlist opening mode and a preferred placement. All values are fixed by the constructor, and
 * the placement defaults to PanelPlacement.None.
 */
using System;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class OpenOrFocusEditEventArgs : EventArgs
{
    public OpenOrFocusEditEventArgs(string editId, string clipId, bool autoPlay, PlaylistOpeningModes playlistOpeningModes, PanelPlacement preferredPlacement = PanelPlacement.None)
    {
        EditId = editId;
        ClipId = clipId;
        AutoPlay = autoPlay;
        PlaylistOpeningModes = playlistOpeningModes;
        PreferredPlacement = preferredPlacement;
    }

    public string EditId { get; }
    public string ClipId { get; }
    public bool AutoPlay { get; }
    public PlaylistOpeningModes PlaylistOpeningModes { get; }
    public PanelPlacement PreferredPlacement { get; }
}

public class OpenOrFocusEditEvent : PubSubEvent<OpenOrFocusEditEventArgs>
{
}
