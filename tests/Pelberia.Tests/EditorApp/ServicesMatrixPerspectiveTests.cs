/*
 * Tests two parts of the matrix panel's tag perspectives: the all-tags perspective turning clips'
 * tags into rows, and the parent and child link between play call nodes.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

namespace Pelberia.Tests.EditorApp;

public class ServicesMatrixPerspectiveTests
{
    [Fact]
    public void The_all_tags_perspective_gives_one_node_per_distinct_tag_of_a_known_hierarchy_and_the_total_row_last()
    {
        var perspective = new MatrixEditAllTagsHierarchyPerspective(
            new[] { new TagHierarchy("h1", "Outcome", "Stats", "Box Score") }, false, false);
        // The clips hold "Made" twice and one tag of a hierarchy the perspective was not given, so
        // the expected rows show duplicates merged into one and the unknown tag dropped.
        var clips = new[]
        {
            new EditorClip { Tags = new List<EventTag> { new() { TagHierarchyId = "h1", Text = "Made" } } },
            new EditorClip
            {
                Tags = new List<EventTag>
                {
                    new() { TagHierarchyId = "h1", Text = "Made" },
                    new() { TagHierarchyId = "h1", Text = "Miss" },
                    new() { TagHierarchyId = "unknown", Text = "Other" }
                }
            }
        };

        var nodes = perspective.GetPerspectiveNodes(clips, includeTotal: true).ToList();

        // With includeTotal set, the expected order is Made, Miss, then the Total Clips row last.
        Assert.Equal(new[] { "Made", "Miss", "Total Clips" }, nodes.Select(n => n.Header));
    }

    // A user play call nests under the play call row, which is a node of the same kind.
    [Fact]
    public void A_user_play_call_node_nests_under_the_play_call_node()
    {
        var playCall = new MatrixEditFilterByPlayCallNodeIdTagPerspectiveNode("Play Call", "5e456a24cdfb44a81c4b2c0c", "a", "Play Call", false, null, false);
        var userPlayCall = new MatrixEditFilterByPlayCallNodeIdTagPerspectiveNode("Blitz", "5e456a24cdfb44a81c4b2c0c", "b", "Blitz", false, null, true);

        // Only the child's Parent is set; the parent's Children list is expected to follow from
        // that alone.
        userPlayCall.Parent = playCall;

        Assert.Same(playCall, userPlayCall.Parent);
        Assert.Equal(new[] { userPlayCall }, playCall.Children);
        // The child sits at Level 1, and its TextIndex is the parent's "a" followed by its own
        // "b", giving "ab".
        Assert.Equal(1, userPlayCall.Level);
        Assert.Equal("ab", userPlayCall.TextIndex);
    }
}
