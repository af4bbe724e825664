using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

public class MatrixEditGenericTagHierarchyPerspective : MatrixEditTagPerspective
{
    private readonly TagDefinition[] _tagDefinitionsWithCustomPerspective;
    private readonly TagHierarchy[] _perspectiveHierarchies;
    private readonly TagHierarchy[] _allHierarchies;
    private readonly HashSet<string> _teamHierarchyIds;
    private readonly CalculatedNodeDefinition[] _perspectiveCalculatedNodes;
    private readonly GameRef _gameData;

    public MatrixEditGenericTagHierarchyPerspective(
        string title,
        TagHierarchy[] perspectiveHierarchies,
        TagHierarchy[] allHierarchies,
        TagDefinition[] tagDefinitionsWithCustomPerspective,
        bool isRowSelectedByDefault,
        bool isColumnSelectedByDefault,
        int index,
        CalculatedNodeDefinition[] perspectiveCalculatedNodes,
        GameRef gameData)
        : base(title, isRowSelectedByDefault, isColumnSelectedByDefault, index)
    {
        _perspectiveHierarchies = perspectiveHierarchies;
        _allHierarchies = allHierarchies;
        _tagDefinitionsWithCustomPerspective = tagDefinitionsWithCustomPerspective;
        _perspectiveCalculatedNodes = perspectiveCalculatedNodes;
        _gameData = gameData;
        _teamHierarchyIds = allHierarchies.GetTeamHierarchies().Select(h => h.Id).ToHashSet();
    }

    /// <summary>
    /// A hierarchy whose tags come from the clips (user-editable, or with no defined tags such as
    /// the players) gets one node per distinct tag text on the clips; any other hierarchy gets one
    /// node per defined tag shown in the perspective. The edited tags of the definitions moved into
    /// this perspective, the calculated nodes and, when asked for, the total row follow.
    /// </summary>
    public override IEnumerable<MatrixEditTagPerspectiveNode> GetPerspectiveNodes(IEnumerable<EditorClip> clips, bool includeTotal)
    {
        var clipList = clips.ToList();
        var allTags = clipList.SelectMany(c => c.Tags).ToList();
        var nodes = new List<MatrixEditTagOrderedPerspectiveNode>();

        foreach (var hierarchy in _perspectiveHierarchies)
        {
            if (IsFilledFromClips(hierarchy))
            {
                foreach (var clip in clipList)
                {
                    foreach (var tag in clip.Tags.Where(t => t.TagHierarchyId == hierarchy.Id))
                    {
                        if (!nodes.Any(n => n.IsTagIncludedInThisNode(tag)))
                        {
                            nodes.Add(CreateEditablePerspectiveNode(hierarchy, tag, tag.Text, clip));
                        }
                    }
                }
            }
            else
            {
                nodes.AddRange(hierarchy.Tags.Flatten()
                    .Where(t => t.VisibleInPerspective)
                    .Select(t => new MatrixEditFilterByNodeIdNonSubTagsPerspectiveNode(
                        t.CustomPerspectiveNodeName ?? t.Name,
                        t.Id,
                        t.PerspectiveNodeIndex.ToString("D5"),
                        t.PerspectiveNodeTooltip)));
            }
        }

        TryAddNodesForEditedTagsOfDefinitionsWithCustomPerspective(nodes, allTags);
        nodes.AddRange(_perspectiveCalculatedNodes.Select(CreateCalculatedNode));

        if (includeTotal)
        {
            nodes.Add(new MatrixEditTotalRowTagOrderedPerspectiveNode(string.Empty, false));
        }

        return nodes;
    }

    /// <summary>
    /// Only a tag of a hierarchy filled from the clips can need a new node, and only when no
    /// existing node takes it in yet.
    /// </summary>
    public override MatrixEditTagPerspectiveNode TryGetNodeToAddOnTagAdded(EventTag addedTag, List<EditorClip> allClips, IEnumerable<MatrixEditTagPerspectiveNode> existingNodes)
    {
        var hierarchy = _perspectiveHierarchies.FirstOrDefault(h => h.Id == addedTag.TagHierarchyId);
        if (hierarchy == null || !IsFilledFromClips(hierarchy) ||
            existingNodes.Any(n => !n.IsTotalRow && n.IsTagIncludedInThisNode(addedTag)))
        {
            return null;
        }

        var parentClip = allClips.FirstOrDefault(c => c.Tags.Contains(addedTag)) ?? allClips.FirstOrDefault();
        return parentClip == null ? null : CreateEditablePerspectiveNode(hierarchy, addedTag, addedTag.Text, parentClip);
    }

    private static bool IsFilledFromClips(TagHierarchy hierarchy) => hierarchy.IsEditable || hierarchy.Tags == null || !hierarchy.Tags.Any();

    public override MatrixEditTagPerspectiveNode TryGetNodeToDeleteOnTagDeleted(EventTag deletedTag, List<EditorClip> allRemainingClips, IEnumerable<MatrixEditTagPerspectiveNode> existingNodes)
    {
        // The row stays while any remaining clip still carries a tag with the same text and
        // hierarchy id. It is removed only when the last such tag is gone.
        if (allRemainingClips.Any(k => k.Tags.Any(t => t.Text == deletedTag.Text && t.TagHierarchyId == deletedTag.TagHierarchyId)))
        {
            return null;
        }

        return existingNodes.OfType<MatrixEditTagOrderedPerspectiveNode>().FirstOrDefault(k => k.IsTagIncludedInThisNode(deletedTag));
    }

    public override IEnumerable<MatrixEditTagPerspectiveNode> GetRowPerspectiveNodes(IEnumerable<EditorClip> clips, bool includeTotal)
    {
        var result = GetPerspectiveNodes(clips, includeTotal).ToList();

        // Category rows are built only for the Other perspective.
        if (Title == TaggingCanvasHierarchyUpdater.OtherKey)
        {
            AddUserTagCategoryRowNodes(result);   
        }
         
        return result;
    }

    private static MatrixEditTagOrderedPerspectiveNode CreateCalculatedNode(CalculatedNodeDefinition cn)
    {
        MatrixEditTagOrderedPerspectiveNode result = cn switch
        {
            SumNodeDefinition sum => new MatrixSumCalculatedPerspectiveNode(sum.SumParts, sum.Name, sum.PerspectiveNodeIndex.ToString("D5"), sum.Tooltip),
            PercentageNodeDefinition percentage => new MatrixPercentageCalculatedPerspectiveNode(percentage.PartNodeIds, percentage.SumNodeIds, percentage.Name, percentage.PerspectiveNodeIndex.ToString("D5"), percentage.Tooltip),
            _ => throw new NotImplementedException("This type is not implemented here!")
        };
        
        return result;
    }

    private protected override IEnumerable<MatrixRowNodeTuple> PrepareRowTuplesToOrder(List<MNodeRowViewModel> rows, List<MNodeColumnViewModel> columns)
    {
        var tuples = base.PrepareRowTuplesToOrder(rows, columns).ToList();
            
        AssignParentTeamForPlayerNodes(tuples.Select(r => r.Node).ToList());
        AssignParentPlayCallForPlayCallNodes(tuples.Select(r => r.Node).ToList());
            
        // This must run after both Assign calls above, because Children is built from the Parent
        // links those calls set. A node whose Parent is not among the tuples ends up in no
        // Children list.
        tuples.ForEach(tuple => tuple.Children = tuples.Where(t => t.Node.Parent == tuple.Node).ToList());
        // The level is copied onto the row so the grouping below can pick the top level.
        tuples.ForEach(t => t.RowOrColumn.Level = (ushort)t.Node.Level);

        // Only the lowest level is returned, so the result holds root rows only. Deeper rows are
        // reached through each tuple's Children, which keeps children grouped under their parent
        // instead of being sorted in among the roots.
        var sortedRows = tuples
            .OrderBy(t => t.RowOrColumn.Level)
            .GroupBy(t => t.RowOrColumn.Level)
            .FirstOrDefault()
            ?.ToList() ?? [];

        return sortedRows;
    }
    
    private protected override IEnumerable<MatrixSortingDescriptor<MNodeRowViewModel>> GetOrderRowsDescriptors(List<MNodeRowViewModel> rows, List<MNodeColumnViewModel> columns)
    {
        var columnWithDescriptor = columns.FirstOrDefault(c => c.OrderByValuesDescriptor != null);
        if (columnWithDescriptor != null)
        {
            var columnIndex = columns.IndexOf(columnWithDescriptor);
            // Rows are sorted by the count in the one column that has a sort descriptor. Cells
            // that are not count cells, or are null, sort as 0.
            yield return new MatrixSortingDescriptor<MNodeRowViewModel>(tuple => (tuple.RowOrColumn.Incidents[columnIndex] as MatrixCellViewModel<MatrixEditTagPerspectiveNode>)?.Count ?? 0, columnWithDescriptor.OrderByValuesDescriptor.IsAscending);
        }
        else
        {
            // With no column sort, the ascending bool order puts non-editable rows (false) before
            // editable ones (true).
            yield return new MatrixSortingDescriptor<MNodeRowViewModel>(tuple => tuple.Node.IsEditableHierarchy, true);
        }

        // The tie-break uses natural order, so an index ending in "2" sorts before one ending in
        // "10".
        yield return new MatrixSortingDescriptor<MNodeRowViewModel>(tuple => tuple.Node.TextIndex, true, NaturalStringComparer.Instance);
    }

    private protected override IEnumerable<MatrixSortingDescriptor<MNodeColumnViewModel>> GetOrderColumnsDescriptors(List<MNodeColumnViewModel> columns, List<MNodeRowViewModel> rows)
    {
        // Columns use the same rule as unsorted rows: non-editable first, then natural text order.
        yield return new MatrixSortingDescriptor<MNodeColumnViewModel>(tuple => tuple.Node.IsEditableHierarchy, true);
        yield return new MatrixSortingDescriptor<MNodeColumnViewModel>(tuple => tuple.Node.TextIndex, true, NaturalStringComparer.Instance);
    }

    private static void AssignParentTeamForPlayerNodes(List<MatrixEditTagOrderedPerspectiveNode> allNodes)
    {
        var playerNodes = allNodes.OfType<MatrixEditFilterByPlayerNodeIdTagPerspectiveNode>().ToList();
        var teamNodes = allNodes.OfType<MatrixEditTeamPerspectiveNode>().ToList();
        foreach (var playerNode in playerNodes)
        {
            // A player whose team name matches no team header gets a null parent and stays a root
            // row.
            playerNode.Parent = teamNodes.FirstOrDefault(n => n.Header == playerNode.TeamName);
        }

        teamNodes.ForEach(n =>
        {
            n.RowStyle = new MatrixRowStyleData(RowFillVariant.Perlee, true);
        });
    }

    private static void AssignParentPlayCallForPlayCallNodes(List<MatrixEditTagOrderedPerspectiveNode> allNodes)
    {
        var playCallNodes = allNodes
            .OfType<MatrixEditFilterByNodeIdAndTextTagPerspectiveNode>()
            .Where(x => x.TagNodeId == "5e456a24cdfb44a81c4b2c0c")
            .ToList();

        var userTagPlayCallNodes = playCallNodes
            .OfType<MatrixEditFilterByPlayCallNodeIdTagPerspectiveNode>()
            .Where(x => x.IsUserTag)
            .ToList();

        // The first play-call node that is not a user tag becomes the parent. If there is none,
        // user-tag play calls stay roots.
        var parent = playCallNodes
            .Except(userTagPlayCallNodes)
            .FirstOrDefault();
        
        if (parent != null)
        {
            // The check stops a node from being made its own parent.
            foreach (var playCallNode in userTagPlayCallNodes.Where(playCallNode => playCallNode != parent))
            {
                playCallNode.Parent = parent;
            }

            parent.RowStyle = new MatrixRowStyleData(RowFillVariant.Perlee, true);
        }
    }

    private static void AddUserTagCategoryRowNodes(List<MatrixEditTagPerspectiveNode> nodes)
    {
        var userTagNodes = nodes
            .OfType<MatrixEditFilterByNodeTextAndHierarchyIdTagPerspectiveNode>()
            .Where(node => node.IsEditableHierarchy && node.NodeText.TryGetCategoryAndName(out _, out _))
            .ToList();

        // Grouping ignores case, so categories that differ only in case share one category row.
        var groups = userTagNodes.GroupBy(GetUserTagCategory, StringComparer.CurrentCultureIgnoreCase);
        foreach (var group in groups)
        {
            // Null keys come from nodes whose text has no category. Those nodes are left without a
            // parent.
            if (!string.IsNullOrEmpty(group.Key))
            {
                // An existing category row is reused, so only one row is ever added per category.
                var userTagCategoryNode = nodes.OfType<MatrixEditUserTagCategoryPerspectiveNode>().FirstOrDefault(node => string.Equals(node.Category, group.Key, StringComparison.CurrentCultureIgnoreCase));
                if (userTagCategoryNode == null)
                {
                    userTagCategoryNode = new MatrixEditUserTagCategoryPerspectiveNode(group.Key);
                    nodes.Add(userTagCategoryNode);
                }

                foreach (var content in group)
                {
                    content.Parent = userTagCategoryNode;
                }
            }
        }
    }

    private static string GetUserTagCategory(MatrixEditFilterByNodeTextAndHierarchyIdTagPerspectiveNode node)
    {
        return node.NodeText.TryGetCategoryAndName(out var category, out _) ? category : null;
    }

    private void TryAddNodesForEditedTagsOfDefinitionsWithCustomPerspective(
        List<MatrixEditTagOrderedPerspectiveNode> nodesWithoutEditableHierarchy,
        List<EventTag> allTags)
    {
        foreach (var tagDefinition in _tagDefinitionsWithCustomPerspective)
        {
            var tagsInDefinitionNode = allTags
                .Where(t => t.TagHierarchyId == tagDefinition.HierarchyId && t.NodeId == tagDefinition.Id)
                .Distinct(EventTagTextComparer.Instance);

            foreach (var tag in tagsInDefinitionNode)
            {
                // A tag whose text still equals the definition name gets no extra node.
                var shouldAddNode = !(tagDefinition == null || tagDefinition.Name == tag.Text);
                // This skips the tag when a node with the same text and node id already exists, so
                // repeated calls do not add duplicates.
                shouldAddNode = shouldAddNode && nodesWithoutEditableHierarchy.OfType<MatrixEditFilterByNodeIdAndTextTagPerspectiveNode>().All(n => n.TagText != tag.Text || n.TagNodeId != tag.NodeId);

                if (shouldAddNode)
                {
                    nodesWithoutEditableHierarchy.Add(new MatrixEditFilterByNodeIdAndTextTagPerspectiveNode(
                        (tagDefinition.CustomPerspectiveNodeName ?? tagDefinition.Name)
                        + " - " + tag.Text,
                        tag.NodeId,
                        $"{tagDefinition.PerspectiveNodeIndex:D5}_{tag.Text}",
                        tag.Text));
                }
            }
        }
    }

    private MatrixEditTagOrderedPerspectiveNode CreateEditablePerspectiveNode(
        TagHierarchy hierarchy,
        EventTag clipTagInCurrentHierarchy,
        string textIndex,
        EditorClip parentClip)
    {
        if (hierarchy.Perspective == "Players")
        {
            if (hierarchy.Name=="Player")
            {
                // The team comes from the sport tag if there is one. Otherwise it is the text of
                // the first clip tag in a team hierarchy, and it may be null.
                var clipsTeamTag = (clipTagInCurrentHierarchy as SportEventTag)?.TeamTagText ?? parentClip.Tags.GetNonSportEventTags().FirstOrDefault(t => _teamHierarchyIds.Contains(t.TagHierarchyId))?.Text;
                // The "zz" prefix puts player rows after the "a", "h" and "z" team indexes.
                return PrepareEditablePerspectiveNodeDisplay(new MatrixEditFilterByPlayerNodeIdTagPerspectiveNode(clipTagInCurrentHierarchy.Text, _perspectiveHierarchies.Select(k => k.Id).ToArray(), "zz" + textIndex.ToLower(), clipsTeamTag), clipTagInCurrentHierarchy);
            }
            
            if (_gameData?.AwayTeam.FullName == clipTagInCurrentHierarchy.Text || _gameData?.HomeTeam.FullName == clipTagInCurrentHierarchy.Text)
            {
                // The away team gets "a" and the home team gets "h", so away sorts before home and
                // other teams ("z") come last. The index is lowercased below.
                textIndex = _gameData.AwayTeam?.FullName == clipTagInCurrentHierarchy.Text ? "a" + textIndex : "h" + textIndex;
            }
            else
            {
                textIndex = "Z" + textIndex;
            }
                
            return PrepareEditablePerspectiveNodeDisplay(new MatrixEditTeamPerspectiveNode(
                clipTagInCurrentHierarchy.Text,
                _perspectiveHierarchies.Select(k => k.Id).ToArray(),
                textIndex.ToLower()), clipTagInCurrentHierarchy);
        }

        return PrepareEditablePerspectiveNodeDisplay(new MatrixEditFilterByNodeTextAndHierarchyIdTagPerspectiveNode(clipTagInCurrentHierarchy.Text, clipTagInCurrentHierarchy.Text, hierarchy.Id, textIndex.ToLower(), hierarchy.IsEditable), clipTagInCurrentHierarchy);
    }

    private MatrixEditTagOrderedPerspectiveNode PrepareEditablePerspectiveNodeDisplay(MatrixEditTagOrderedPerspectiveNode node, EventTag tag)
    {
        // In the Other perspective, user tags with a category show only the name part. The
        // category is shown by the parent row instead.
        if (Title == TaggingCanvasHierarchyUpdater.OtherKey && tag.IsUserTag && tag.Text.TryGetCategoryAndName(out var category, out var name))
        {
            node.SetDisplayHeaders(headerText: name, titleText: name);
        }

        return node;
    }
}
