/*
 * Playable content in a sports context whose event tags can be queried, added and removed.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Model.Content.Interfaces;

/// <summary>
/// Specifies feature to add, remove EventTag
/// </summary>
public interface ITaggableContent : IPlaybackContent, ISportsContextContent
{
    string TagId { get; }
    IEnumerable<EventTag> Tags { get; }

    /// <summary>
    /// Raised with the changed content so that a single handler can serve many items.
    /// </summary>
    event Action<ITaggableContent> EventTagsChanged;
    string GetDescription();
    bool HasTagInstance(EventTag tag);
    void AddTag(EventTag tag);
    /// <summary>
    /// RemoveTagInstance removes by tag instance and RemoveTagById removes by id string, so callers
    /// that hold only an id can still remove a tag.
    /// </summary>
    void RemoveTagInstance(EventTag tag);
    void RemoveTagById(string tagId);
    void ClearTags();
}
