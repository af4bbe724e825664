/*
 * Extension helpers over tag hierarchies that find a tag's hierarchy and definition, walk
 * definition trees, order tags, pick hierarchies by name, perspective or selection group, and find
 * the tags tied to one being removed. The Flatten overloads do the shared walk, pre-order with
 * each parent before its children, and the lookup, ordering, child and removal helpers all build
 * on it. The hierarchy selectors compare against constants on TaggingCanvasHierarchyUpdater, and
 * the tag filters keep tags whose TagHierarchyId is among the selected hierarchies' ids. The class
 * holds no state.
 */
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class TaggingExtensions
    {
        /// <summary>
        /// The tag with its hierarchy (matched by TagHierarchyId) and its definition in it
        /// (matched by NodeId); either is null when not found.
        /// </summary>
        public static TagDescriptor GetTagDescriptor(this IEnumerable<TagHierarchy> tagHierarchy, EventTag tag)
        {
            // The first hierarchy with a matching id wins. A null hierarchy list leaves both the
            // hierarchy and the definition null.
            var hierarchy = tagHierarchy?.FirstOrDefault(h => h.Id == tag.TagHierarchyId);
            // A null NodeId skips the search. Otherwise the whole tree is searched depth first and
            // the first definition with that id is taken.
            var definition = tag.NodeId == null ? null : hierarchy?.Tags.Flatten().FirstOrDefault(d => d.Id == tag.NodeId);
            return new TagDescriptor(tag, definition, hierarchy);
        }

        /// <summary>
        /// Orders the tags as the hierarchies list them: by hierarchy, then by the definition's place
        /// in it (depth first); tags outside every hierarchy come last, in their given order.
        /// </summary>
        public static IEnumerable<EventTag> OrderByHierarchy(this IEnumerable<TagDescriptor> tags, IEnumerable<TagHierarchy> tagHierarchy)
        {
            var hierarchies = tagHierarchy?.ToList() ?? new List<TagHierarchy>();
            // Gives each definition one index across all hierarchies, flattened one after another;
            // for example, A with root R and child C1, then B with root S, gives R=0, C1=1, S=2.
            // GroupBy keeps the first index of a repeated definition, so ToDictionary sees no
            // duplicate key.
            var definitionOrder = hierarchies
                .SelectMany(h => h.Tags.Flatten())
                .Select((d, index) => (d, index))
                .GroupBy(x => x.d)
                .ToDictionary(g => g.Key, g => g.First().index);

            // OrderBy and ThenBy are stable, so tags with equal keys keep their given order. The
            // query is deferred and runs each time the result is enumerated.
            return tags
                .OrderBy(t => t.Hierarchy == null ? int.MaxValue : hierarchies.IndexOf(t.Hierarchy))
                .ThenBy(t => t.Definition != null && definitionOrder.TryGetValue(t.Definition, out var index) ? index : int.MaxValue)
                .Select(t => t.Event);
        }

        /// <summary>
        /// The timeline order (TimelineIndex) of a tag's definition in its hierarchy, found by node
        /// id, else by name; 0 when the hierarchy has no such definition.
        /// </summary>
        public static int GetTimelineTagOrder(IEnumerable<TagHierarchy> tagHierarchy, string tagHierarchyId, string nodeId, string tagName)
        {
            // The [] expression gives an empty array when the list is null or no hierarchy has
            // that id, so the lookups below find nothing and 0 is returned.
            var definitions = tagHierarchy?.FirstOrDefault(h => h.Id == tagHierarchyId)?.Tags.Flatten().ToArray() ?? [];
            var definition = nodeId != null ? definitions.FirstOrDefault(d => d.Id == nodeId) : null;
            // The name is tried only when no definition was found by id. The first definition with
            // that name in depth-first order is used.
            definition ??= tagName != null ? definitions.FirstOrDefault(d => d.Name == tagName) : null;
            return definition?.TimelineIndex ?? 0;
        }

        /// <summary>
        /// Walks ParentTag recursively and returns the nearest parent first, up to the root; a
        /// grandchild G under P under R gives [P, R]. A null definition, or one without a parent,
        /// gives an empty list.
        /// </summary>
        public static List<TagDefinition> GetAllParents(this TagDefinition tagDefinition)
        {
            if (tagDefinition == null || !tagDefinition.HasParent)
            {
                return new List<TagDefinition>();
            }

            var parents = new List<TagDefinition>();

            if (tagDefinition.ParentTag != null)
            {
                parents.Add(tagDefinition.ParentTag);
                parents.AddRange(GetAllParents(tagDefinition.ParentTag));
            }

            return parents;
        }

        /// <summary>
        /// A lazy iterator: the tree is walked only as the caller enumerates. A null hierarchy
        /// yields nothing, and a null filter yields every definition in pre-order.
        /// </summary>
        public static IEnumerable<TagDefinition> GetAllTags(this TagHierarchy tagHierarchy, Func<TagDefinition, bool> where = null)
        {
            foreach (var tagDef in (tagHierarchy?.Tags ?? Enumerable.Empty<TagDefinition>()).Flatten())
            {
                if (where == null || where(tagDef))
                {
                    yield return tagDef;
                }
            }
        }

        public static IEnumerable<TagDefinition> GetAllTagsThatHaveChildren(this TagHierarchy tagHierarchy)
        {
            // Keeps definitions with at least one child; a null Tags list counts as none.
            return tagHierarchy.GetAllTags(where: o => o.Tags?.Any() ?? false);
        }

        /// <summary>
        /// The result starts with the definition itself, which is why callers use Skip(1) to get
        /// only its descendants.
        /// </summary>
        public static IEnumerable<TagDefinition> Flatten(this TagDefinition tagDefinition)
        {
            return Flatten(new List<TagDefinition>() { tagDefinition });
        }

        /// <summary>
        /// Pre-order through nested iterators: R{A{A1},B} yields R, A, A1, B. A definition whose
        /// Tags is null is yielded as a leaf.
        /// </summary>
        public static IEnumerable<TagDefinition> Flatten(this IEnumerable<TagDefinition> tagDefinitions)
        {
            foreach (var tagDef in tagDefinitions)
            {
                yield return tagDef;
                if (tagDef.Tags != null)
                {
                    foreach (var child in Flatten(tagDef.Tags))
                    {
                        yield return child;
                    }
                }
            }
        }

        public static IEnumerable<TagDefinition> Flatten(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            // Distinct drops definitions that show up in more than one hierarchy, keeping the
            // first occurrence.
            return tagHierarchy.SelectMany(h => Flatten(h.Tags)).Distinct();
        }

        public static bool IsPlayerTag(this IEnumerable<TagHierarchy> tagHierarchy, EventTag tags)
        {
            // A tag is a player tag when it belongs to any hierarchy chosen by
            // GetPlayerHierarchies.
            return tagHierarchy.GetPlayerTags(new[] { tags }).Any();
        }

        public static IEnumerable<EventTag> GetPlayerTags(this IEnumerable<TagHierarchy> tagHierarchy, IEnumerable<EventTag> tags)
        {
            // The ids are collected once into an array, so the hierarchy filter is not run again
            // for each tag.
            var playerHierarchies = tagHierarchy.GetPlayerHierarchies().Select(h => h.Id).ToArray();
            return tags.Where(t => playerHierarchies.Contains(t.TagHierarchyId));
        }

        public static IEnumerable<TagHierarchy> GetPlayerHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            // Player hierarchies are matched by Name, box-score ones below by Perspective, and
            // team ones by SingleSelectGroup.
            return tagHierarchy.Where(h => h.Name == TaggingCanvasHierarchyUpdater.PlayerKey);
        }

        public static IEnumerable<TagHierarchy> GetBoxScoreHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            return tagHierarchy.Where(h => h.Perspective == TaggingCanvasHierarchyUpdater.BoxScorePerspectiveKey);
        }

        public static IEnumerable<TagHierarchy> GetBoxStatsHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            // Matches two names, so outcome hierarchies are also returned by
            // GetOutcomesHierarchies.
            return tagHierarchy.Where(h => h.Name == TaggingCanvasHierarchyUpdater.OutcomeKey ||
                    h.Name == TaggingCanvasHierarchyUpdater.StatsKey);
        }

        public static IEnumerable<TagHierarchy> GetPlayTypesHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            return tagHierarchy.Where(h => h.Name == TaggingCanvasHierarchyUpdater.PlayTypeKey);
        }

        public static IEnumerable<TagHierarchy> GetPlayCallsHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            return tagHierarchy.Where(h => h.Name == TaggingCanvasHierarchyUpdater.PlayCallKey);
        }

        public static IEnumerable<TagHierarchy> GetOutcomesHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            return tagHierarchy.Where(h => h.Name == TaggingCanvasHierarchyUpdater.OutcomeKey);
        }

        public static IEnumerable<TagHierarchy> GetOffenseCategoryHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            return tagHierarchy.Where(h => h.Name == TaggingCanvasHierarchyUpdater.OffenseCategoryKey);
        }

        public static IEnumerable<TagHierarchy> GetPossessionHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            return tagHierarchy.Where(h => h.Name == TaggingCanvasHierarchyUpdater.PossessionKey);
        }

        /// <summary>
        /// Returns only the first match, or null when no hierarchy has that name.
        /// </summary>
        public static TagHierarchy GetOtherHierarchy(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            return tagHierarchy.FirstOrDefault(h => h.Name == TaggingCanvasHierarchyUpdater.OtherKey);
        }

        public static IEnumerable<TagHierarchy> GetAllSynergySiteHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            // Matches any of five hierarchy names.
            return tagHierarchy.Where(h => h.Name == TaggingCanvasHierarchyUpdater.PossessionKey ||
                                           h.Name == TaggingCanvasHierarchyUpdater.OffenseCategoryKey ||
                                           h.Name == TaggingCanvasHierarchyUpdater.DefenseHierarchyName ||
                                           h.Name == TaggingCanvasHierarchyUpdater.PlayTypeKey ||
                                           h.Name == TaggingCanvasHierarchyUpdater.OutcomeKey);
        }

        public static bool IsTeamTag(this IEnumerable<TagHierarchy> tagHierarchy, EventTag tag)
        {
            return tagHierarchy.GetTeamTags(new[] { tag }).Any();
        }

        public static IEnumerable<EventTag> GetTeamTags(this IEnumerable<TagHierarchy> tagHierarchy, IEnumerable<EventTag> tags)
        {
            var teamHierarchies = tagHierarchy.GetTeamHierarchies().Select(h => h.Id).ToArray();
            return tags.Where(t => teamHierarchies.Contains(t.TagHierarchyId));
        }

        public static IEnumerable<EventTag> GetPlayTypeTags(this IEnumerable<TagHierarchy> tagHierarchy, IEnumerable<EventTag> tags)
        {
            var playTypeHierarchies = tagHierarchy.GetPlayTypesHierarchies().Select(h => h.Id).ToArray();
            return tags.Where(t => playTypeHierarchies.Contains(t.TagHierarchyId));
        }

        /// <summary>
        /// Team hierarchies are found by their single-select group rather than by name.
        /// </summary>
        public static IEnumerable<TagHierarchy> GetTeamHierarchies(this IEnumerable<TagHierarchy> tagHierarchy)
        {
            return tagHierarchy.Where(h => h.SingleSelectGroup == TaggingCanvasHierarchyUpdater.TeamsSelectionGroup);
        }

        /// <summary>
        /// The candidates whose definition lies below (at any depth) the definition of one of these
        /// tags, in the same hierarchy of <paramref name="tagHierarchy"/>.
        /// </summary>
        public static IEnumerable<TagDescriptor> FindChildTagsInHierarchy(this List<TagDescriptor> parents, IEnumerable<TagDescriptor> candidates, IEnumerable<TagHierarchy> tagHierarchy)
        {
            // A null hierarchy list gives an empty id set, so no parent qualifies and nothing is
            // returned.
            var hierarchyIds = tagHierarchy?.Select(h => h.Id).ToHashSet() ?? new HashSet<string>();
            // Each descendant is keyed by (hierarchy id, definition id), so an equal node id in
            // another hierarchy does not match. Skip(1) leaves out the parent's own definition.
            var descendants = parents
                .Where(p => p.Definition != null && p.Hierarchy != null && hierarchyIds.Contains(p.Hierarchy.Id))
                .SelectMany(p => p.Definition.Flatten().Skip(1).Select(d => (p.Hierarchy.Id, d.Id)))
                .ToHashSet();
            return candidates.Where(c => c.Definition != null && c.Hierarchy != null && descendants.Contains((c.Hierarchy.Id, c.Definition.Id)));
        }

        /// <summary>
        /// The clip's tags that go along when this tag is removed, the mirror of adding a tag with
        /// its ancestors: every tag below it in its hierarchy (they depend on it), and those of its
        /// ancestors whose definition <paramref name="removeAncestor"/> accepts.
        /// </summary>
        public static IEnumerable<EventTag> GetRelatedTagsForRemove(this EventTag tag, IEnumerable<EventTag> clipTags, IEnumerable<TagHierarchy> tagHierarchy, Func<TagDefinition, bool> removeAncestor)
        {
            // When the tag's definition cannot be found, there is nothing to relate and nothing is
            // removed.
            var definition = tagHierarchy.GetTagDescriptor(tag).Definition;
            if (definition == null)
            {
                return Enumerable.Empty<EventTag>();
            }

            // Gathers the ids of all definitions below the tag, plus those ancestors that
            // removeAncestor accepts.
            var related = definition.Flatten().Skip(1)
                .Concat(definition.GetAllParents().Where(removeAncestor))
                .Select(d => d.Id)
                .ToHashSet();
            // Only tags in the same hierarchy that have a NodeId can match, and the tag itself is
            // excluded. ToList fixes the result when the method is called, so later changes to
            // clipTags do not affect it.
            return clipTags.Where(t => t != tag && t.TagHierarchyId == tag.TagHierarchyId && t.NodeId != null && related.Contains(t.NodeId)).ToList();
        }
    }
}
