/*
 * Builds the "All" matrix perspective, which makes one node per distinct tag found on the clips.
 * Each node covers every hierarchy that shares the tag hierarchy's name. When tags are added or
 * deleted, nodes are created or dropped one at a time, using the same node-building path as the
 * full build. Rows sort by the count in the first column that has a value ordering, then by
 * header. Columns sort by header only.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

public class MatrixEditAllTagsHierarchyPerspective : MatrixEditTagPerspective
{
    /// <summary>
    /// Catalogue used to resolve a tag's hierarchy id and to gather same-named sibling hierarchies.
    /// It is never changed after construction.
    /// </summary>
    private readonly TagHierarchy[] _allHierarchies;
    
    public MatrixEditAllTagsHierarchyPerspective(
        TagHierarchy[] allHierarchies, 
        bool isRowSelectedByDefault, 
        bool isColumnSelectedByDefault) : base("All", isRowSelectedByDefault, isColumnSelectedByDefault, int.MaxValue)
    {
        _allHierarchies = allHierarchies;
    }

    /// <summary>
    /// One node per distinct tag found on the clips, each over every hierarchy of the tag's
    /// hierarchy name, then the total row when asked for. Tags of hierarchies not in the list get
    /// no node.
    /// </summary>
    public override IEnumerable<MatrixEditTagPerspectiveNode> GetPerspectiveNodes(IEnumerable<EditorClip> clips, bool includeTotal)
    {
        var nodes = new List<MatrixEditTagPerspectiveNode>();

        // Tags are visited in clip order, so the first tag to reach an uncovered value decides the
        // node's header and kind.
        foreach (var tag in clips.SelectMany(c => c.Tags))
        {
            // De-duplication uses each existing node's own match rule, not plain text equality, so
            // a tag is skipped once any looser node already accepts it.
            if (nodes.Any(n => n.IsTagIncludedInThisNode(tag)))
            {
                continue;
            }

            var node = CreateNodeForTag(tag);
            if (node != null)
            {
                nodes.Add(node);
            }
        }

        if (includeTotal)
        {
            // The total row is appended after the loop, so it never takes part in the
            // de-duplication check above.
            nodes.Add(new MatrixEditTotalRowTagOrderedPerspectiveNode(string.Empty, false));
        }

        return nodes;
    }

    /// <summary>
    /// A new node only for a tag that no existing node (the total row aside) takes in yet.
    /// </summary>
    public override MatrixEditTagPerspectiveNode TryGetNodeToAddOnTagAdded(EventTag addedTag, List<EditorClip> allClips,
        IEnumerable<MatrixEditTagPerspectiveNode> existingNodes)
    {
        // The total row is left out of this check, so only tag nodes decide whether the added tag
        // is already covered.
        return existingNodes.Any(n => !n.IsTotalRow && n.IsTagIncludedInThisNode(addedTag))
            ? null
            : CreateNodeForTag(addedTag);
    }

    private MatrixEditTagOrderedPerspectiveNode CreateNodeForTag(EventTag tag)
    {
        // An unknown hierarchy id yields null, and callers then add no node for that tag.
        var hierarchy = _allHierarchies.FirstOrDefault(h => h.Id == tag.TagHierarchyId);
        if (hierarchy == null)
        {
            return null;
        }

        // The sibling list includes the hierarchy itself: with hierarchies a and b both named
        // Player, the node covers ids a and b.
        return CreateEditablePerspectiveNode(hierarchy, _allHierarchies.Where(h => h.Name == hierarchy.Name).ToList(), tag);
    }

    public override MatrixEditTagPerspectiveNode TryGetNodeToDeleteOnTagDeleted(EventTag deletedTag, List<EditorClip> allRemainingClips,
        IEnumerable<MatrixEditTagPerspectiveNode> existingNodes)
    {
        // A node is kept while any remaining clip still has a tag with exactly the same text and
        // hierarchy id as the deleted one.
        if (allRemainingClips.Any(k => k.Tags.Any(t => t.Text == deletedTag.Text && t.TagHierarchyId == deletedTag.TagHierarchyId)))
            return null;
        // Otherwise the first node that accepts the deleted tag is returned, or null if none does.
        return existingNodes.FirstOrDefault(k => k.IsTagIncludedInThisNode(deletedTag));
    }

    private protected override IEnumerable<MatrixSortingDescriptor<MNodeRowViewModel>> GetOrderRowsDescriptors(
        List<MNodeRowViewModel> rows,
        List<MNodeColumnViewModel> columns)
    {
        // Only the first column carrying a value ordering is used as the count sort key.
        var orderedColumn = columns.FirstOrDefault(c => c.OrderByValuesDescriptor != null);
        if (orderedColumn != null)
        {
            var columnIndex = columns.IndexOf(orderedColumn);
            yield return new MatrixSortingDescriptor<MNodeRowViewModel>(
                tuple =>
                {
                    // A missing cell, or one of another type, counts as 0, so those rows sort as
                    // if empty.
                    var cell = tuple.RowOrColumn.Incidents[columnIndex] as MatrixCellViewModel<MatrixEditTagPerspectiveNode>;
                    decimal? count = cell == null ? 0m : cell.Count;
                    return count;
                },
                orderedColumn.OrderByValuesDescriptor.IsAscending,
                null);
        }

        // Header order is always emitted, either as the tie-breaker after the count or as the only
        // key.
        yield return new MatrixSortingDescriptor<MNodeRowViewModel>(
            tuple => tuple.Node.Header,
            true,
            NaturalStringComparer.Instance);
    }

    private protected override IEnumerable<MatrixSortingDescriptor<MNodeColumnViewModel>> GetOrderColumnsDescriptors(
        List<MNodeColumnViewModel> columns,
        List<MNodeRowViewModel> rows)
    {
        yield return new MatrixSortingDescriptor<MNodeColumnViewModel>(
            tuple => tuple.Node.Header,
            true,
            NaturalStringComparer.Instance);
    }

    private MatrixEditTagOrderedPerspectiveNode CreateEditablePerspectiveNode(
        TagHierarchy hierarchy,
        List<TagHierarchy> hierarchies,
        EventTag clipTagInCurrentHierarchy)
    {
        // Hierarchies under the Players perspective get player or team nodes. A Player-named
        // hierarchy gets a player node whose team name is the tag text. Every other hierarchy gets
        // an editable node that matches on text across all the sibling ids.
        if (hierarchy.Perspective == "Players")
        {
            if (hierarchy.Name == "Player")
            {
                return new MatrixEditFilterByPlayerNodeIdTagPerspectiveNode(
                    clipTagInCurrentHierarchy.Text,
                    hierarchies.Select(k => k.Id).ToArray(),
                    clipTagInCurrentHierarchy.Text,
                    null);
            }

            return new MatrixEditTeamPerspectiveNode(
                clipTagInCurrentHierarchy.Text,
                hierarchies.Select(k => k.Id).ToArray(),
                clipTagInCurrentHierarchy.Text);
        }

        return new MatrixEditFilterByNodeTextAndMultipleHierarchyIdTagPerspectiveNode(
            clipTagInCurrentHierarchy.Text,
            clipTagInCurrentHierarchy.Text,
            hierarchies.Select(h => h.Id).ToArray(),
            clipTagInCurrentHierarchy.Text,
            true);
    }
}
