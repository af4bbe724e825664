using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Data.Comparers;
using Pelberia.Data.OfflineSupport;
using Pelberia.VideoExpress.Model.Extensions;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Composition.OfflineSupport;

using Asset = LanvaLix.Assets.Asset;

/// <summary>
/// Helpers that fold locally pending change sets into entities read from the cache or the server,
/// so offline edits show up in query results.
/// </summary>
internal static class MergingStrategies
{
    /// <summary>
    /// Applies changes to the current known entities
    /// </summary>
    /// <remarks>
    /// Note that the dictionary keys of entities and entityChanges must match for this to work
    /// </remarks>
    /// <param name="entities">The current known entities</param>
    /// <param name="entityChanges">The changes store</param>
    internal static IDictionary<string, T> ApplyChanges<T>(this IDictionary<string, T> entities, IDictionary<string, ChangeSet<T>> entityChanges)
    {
        // The stale set is copied into its own dictionary first because the loop below writes to
        // and removes from entities, which would break an open enumeration.
        var staleEntities = entities.Where(e => entityChanges.ContainsKey(e.Key))
            .ToDictionary(e => e.Key, e => e.Value);
        foreach (var entry in staleEntities)
        {
            var changes = entityChanges[entry.Key];
            var changedEntity = entry.Value.ApplyChanges(changes);
            if (changedEntity == null)
            {
                // A change set ending in Delete yields null, so the entry is dropped instead of
                // being kept with a null value.
                entities.Remove(entry.Key);
                continue;
            }

            entities[entry.Key] = changedEntity;
        }

        // Any unknown entities?
        foreach (var entry in entityChanges.Where(e => !staleEntities.ContainsKey(e.Key))
                                           .ToDictionary(e => e.Key, e => e.Value))
        {
            var changes = entityChanges[entry.Key];
            // Keys absent from entities start from default(T), so only an Insert or Update in the
            // set produces an entity; a set ending in Delete leaves nothing.
            var changedEntity = default(T).ApplyChanges(changes);
            if (changedEntity == null)
            {
                entities.Remove(entry.Key);
                continue;
            }

            entities[entry.Key] = changedEntity;
        }

        return entities;
    }

    /// <summary>
    /// Applies changes to the current entity
    /// </summary>
    /// <returns>The changed entity. Returns null if ChangeType is Delete.</returns>
    internal static T ApplyChanges<T>(this T entity, ChangeSet<T> changes)
    {
        var result = entity;
        // Changes are applied in order and the last one wins, e.g. Insert then Update then Delete
        // returns default, while Delete then Insert returns the inserted entity.
        foreach (var change in changes)
        {
            switch (change.Type)
            {
                case ChangeType.Add:
                case ChangeType.Update:
                    result = change.Entity;
                    break;
                case ChangeType.Delete:
                    result = default;
                    break;
            }
        }

        return result;
    }

    public static TextOverlay MergeTextOverlayChanges(this TextOverlay overlayToChange, IDictionary<string, ChangeSet<TextOverlay>> changes, string clipId)
    {
        // A null overlay looks up the empty-string key.
        var changeSetForChangedOverlay = changes.GetOrDefault(overlayToChange?.Id ?? string.Empty);
        Func<Change<TextOverlay>, bool> overlayReferencesClipId = c => clipId == c.Entity?.Clip?.Id;
        // With no change set under the overlay's id, the first set with any change pointing at
        // this clip is used instead, so an overlay created offline for the clip is found.
        changeSetForChangedOverlay = changeSetForChangedOverlay ?? changes.Values.FirstOrDefault(changeSet => changeSet.Any(c => overlayReferencesClipId(c)));

        // An empty set leaves the overlay unchanged, including when it is null.
        changeSetForChangedOverlay = changeSetForChangedOverlay ?? ChangeSet<TextOverlay>.Empty;
        overlayToChange = overlayToChange.ApplyChanges(changeSetForChangedOverlay);
        return overlayToChange;
    }

    /// <summary>
    /// Merges event tags changes
    /// </summary>
    /// <remarks>
    /// Event tags are not technically owned by clips but rather by events, and thus can’t be included in a tag update.
    /// Hence, the MergeEventTagsChanges() method for keeping the event tags list up to date
    /// </remarks>
    public static List<EventTag> MergeEventTagsChanges(this List<EventTag> eventTagsToChange, IDictionary<string, ChangeSet<EventTag>> changes, SportEventRef clipEventRef)
    {
        // No pending changes means the list is returned as is, with no copy made.
        if (changes.Count() == 0)
        {
            return eventTagsToChange;
        }

        var comparer = new SportEventRefEqualityComparer();
        // A change qualifies if its entity belongs to the clip's event, or if it carries no entity
        // (a delete) and its id matches a tag already in the list.
        Func<Change<EventTag>, bool> tagReferencesClipEventId = c =>
                                                                    comparer.Equals(clipEventRef, c.Entity?.Event) ||
                                                                    c.Entity == null && eventTagsToChange.Any(t => t.Id.Equals(c.ChangedEntityId));

        var changesToApply = changes.Where(changeSet => changeSet.Value.Any(c => tagReferencesClipEventId(c)))
                                    .ToDictionary(e => e.Key, e => e.Value);
        if (changesToApply.Count() == 0)
        {
            return eventTagsToChange;
        }

        // The tag ids must be unique, since ToDictionary throws on duplicates.
        var changedTags = eventTagsToChange
                          .ToDictionary(e => e.Id, e => e)
                          .ApplyChanges(changesToApply)
                          .Values
                          .Where(e => e != null);

        return changedTags.ToList();
    }

    public static void MergeEventHistory(this Asset assetToChange, Asset originalAsset, IDictionary<string, ChangeSet<Asset>> changes)
    {
        if (assetToChange == null)
        {
            return;
        }

        // Only assets that have their own change set get a rebuilt history; the others keep theirs
        // untouched.
        var assetChangeSet = changes.GetOrDefault(assetToChange?.Id ?? string.Empty);
        if (assetChangeSet == null)
        {
            return;
        }

        var eventHistory = new List<string>();

        // Asset has already been fully downloaded including events from WebProvider
        AddHistory(eventHistory, originalAsset?.EventHistory);

        // Asset has not been fully synced yet and is missing events but they are in SqLite
        AddHistory(eventHistory, assetToChange.EventHistory);

        // New and not yet synced events
        foreach (var change in assetChangeSet)
        {
            AddHistory(eventHistory, change.Entity?.EventHistory);
        }

        // Server history comes first, then the cached copy, then each pending change, and Distinct
        // keeps the first occurrence, so the order stays stable without duplicates.
        assetToChange.EventHistory = eventHistory.Distinct();
    }

    private static void AddHistory(List<string> eventHistory, IEnumerable<string> newHistory)
    {
        if (newHistory != null)
        {
            eventHistory.AddRange(newHistory);
        }
    }
}
