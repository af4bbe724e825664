/*
 * Bundles a clip's text overlay with its persisted id and its transient id rendered as a string.
 */
using System;
using Pelberia.Data;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.Model.TextOverlay;

public class TextOverlayAllowingTransientId
{
    public TextOverlayAllowingTransientId(CustomerClipState clip)
    {
        // Runs before any property is set, so a built instance never has a null or empty ClipId.
        ArgumentException.ThrowIfNullOrEmpty(clip.Data.CustomerClip?.Id);
        Overlay = clip.Data.TextOverlay;
        ClipId = clip.Data.CustomerClip?.Id;
        ClipTransientId = clip.TransientId.ToString();
    }


    public string ClipId { get; }
    public LanvaLix.Editor.TextOverlay Overlay { get; }
    public string ClipTransientId { get; }
}
