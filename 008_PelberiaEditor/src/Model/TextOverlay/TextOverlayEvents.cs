/*
 * Events for loading, changing and unloading text overlays, together with their payloads. Load and
 * change events carry an edit id and overlays paired with their clip ids. Unload events carry
 * pairs of clip id and transient id.
 */
using Pelberia.Editor.Infrastructure.Events;
using LanvaLix.Editor;
using Pelberia.Data;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Pelberia.Editor.Model.TextOverlay;

public class LoadTextOverlaysEvent : PubSubEvent<TextOverlaysEventArgs>
{
}

public class TextOverlaysChangedEvent : PubSubEvent<TextOverlaysEventArgs>
{
}

public class UnloadTextOverlaysEvent : PubSubEvent<TextOverlayClipIdsEventArgs>
{
}

public class TextOverlaysEventArgs : EventArgs
{
    public TextOverlaysEventArgs(string editId, IEnumerable<TextOverlayWithClipId> overlays)
    {
        EditId = editId;
        Overlays = overlays;
    }

    public string EditId { get; private set; }

    public IEnumerable<TextOverlayWithClipId> Overlays { get; private set; }
}

public class TextOverlayClipIdsEventArgs : EventArgs
{
    public TextOverlayClipIdsEventArgs(IEnumerable<ClipIdsTuple> clipIds)
    {
        // ToImmutableList takes a snapshot of the sequence, so later changes to the source are not
        // seen. A null argument throws.
        Ids = clipIds.ToImmutableList();
    }

    public IReadOnlyList<ClipIdsTuple> Ids { get; private set; }

    public record ClipIdsTuple(string ClipId, string TransientId);
}

public class TextOverlayWithClipId
{
    public TextOverlayWithClipId(CustomerClipState clip)
    {
        // Throws when the clip has no CustomerClip or its Id is null or empty. Because of this
        // check, ClipId is never null or empty.
        ArgumentException.ThrowIfNullOrEmpty(clip.Data.CustomerClip?.Id);

        Overlay = clip.Data.TextOverlay;
        ClipId = clip.Data.CustomerClip?.Id;
        // The transient id is stored as its string form.
        ClipTransientId = clip.TransientId.ToString();
    }

    public string ClipId { get; }

    public LanvaLix.Editor.TextOverlay Overlay { get; }

    public string ClipTransientId { get; }
}
