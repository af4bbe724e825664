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

        Assert.Equal(new[] { "Made", "Miss", "Total Clips" }, nodes.Select(n => n.Header));
    }
}
