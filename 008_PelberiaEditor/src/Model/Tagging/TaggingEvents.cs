using Pelberia.Editor.Infrastructure.Events;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Tagging;

/// <summary>
/// Event to open the tagging dialog
/// </summary>
public class OpenTaggingWindow : PubSubEvent<EventArgs>
{
}

/// <summary>
/// Event to add a tag to a clip when the Tagging Dialog is opened.
/// </summary>
public class AddTagEvent : PubSubEvent<TagActionEventArgs>
{
}

/// <summary>
/// Event to remove a tag from a clip when the Tagging Dialog is opened.
/// </summary>
public class RemoveTagEvent : PubSubEvent<TagActionEventArgs>
{
}

/// <summary>
/// Event to refresh animations on tagging shortcut buttons on clips
/// </summary>
public class RefreshTaggingAnimationsEvent : PubSubEvent<RefreshTaggingAnimationsEventArgs>
{
}

/// <summary>
/// Event to clear all the tags for one or more clips, if the Tagging Dialog is opened.
/// </summary>
public class ClearTagsEvent : PubSubEvent<TaggableContentListingEventArgs>
{
}

public class ComleteTagClippingEvent : PubSubEvent<ComleteTagClippingEventArgs>
{
}

/// <summary>
/// AddedTags falls back to an empty sequence when null is passed, so handlers can enumerate it
/// without a null check.
/// </summary>
public class ComleteTagClippingEventArgs(string requesterId, double position, IEnumerable<EventTag> addedTags) : EventArgs
{
    public string RequesterId { get; } = requesterId;
    public double Position { get; } = position;
    /// <summary>
    /// The empty fallback applies only at construction; the getter has no setter, so it cannot
    /// become null later.
    /// </summary>
    public IEnumerable<EventTag> AddedTags { get; } = addedTags ?? [];
}

public class TagActionEventArgs : TaggableContentListingEventArgs
{
    /// <summary>
    /// Settable and unguarded, so handlers must allow for null or an empty set of tags.
    /// </summary>
    public IEnumerable<EventTag> Tags { get; set; }

    /// <summary>
    /// If a tag template was used to select tags, this is the Id of that template.
    /// <para>Used to analyze the effectiveness of tag templates.</para>
    /// </summary>
    public string UsedTemplateId { get; set; }
}

/// <summary>
/// EventArgs that specify that an action is going to be executed on a listing of taggable events.
/// This is either a list of events in a Row/Column/Expanded Clip Group, or one or more events from the Timeline.
/// <para>DO NOT USE ON ITS OWN; EITHER GET AN INSTANCE FROM A CHILD CLASS OR INHERIT FROM THIS CLASS!</para>
/// </summary>
public class TaggableContentListingEventArgs : EventArgs
{
    /// <summary>
    /// List of Ids of taggable content
    /// <para>Child classes should override this property with a more specific container type, 
    /// i.e. <see cref="List{CustomerClip}"/> if you need to access the actual contents instead of just their Ids</para>
    /// </summary>
    public IEnumerable<string> TaggableContentIds { get; set; }

    /// <summary>
    /// The panel containing Tagging content used for analytics purpose
    /// </summary>
    public PanelDescriptor Panel { get; set; }
}

/// <summary>
/// Event to request an update of tagging animations on clips/timeline
/// </summary>
public class RefreshTaggingAnimationsEventArgs : EventArgs
{
    /// <summary>
    /// Ids of the clips/edits that request the refresh
    /// </summary>
    public IEnumerable<string> RequesterIds { get; set; }
    /// <summary>
    /// indicates whether this new animation should manifest by starting a new animation or playing the existing one
    /// </summary>
    public bool StartAnimation { get; set; }
}
