/*
 * Loads tag hierarchy XML through the file loader, once from an in-memory stream and once by file
 * name. It checks what comes back: the hierarchies with their nested tags, and the calculated node
 * definitions. The second test ties the shipped basketball file to the TwoFGMNodeId constant,
 * found in its box score hierarchy.
 */
using System.IO;
using System.Linq;
using System.Text;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.Infrastructure.Services.Sports.Basketball;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Services.Tagging;

namespace Pelberia.Tests.EditorApp;

public class ServicesTagHierarchyFileLoaderTests
{
    [Fact]
    public void A_hierarchy_file_gives_its_hierarchies_with_nested_tags_and_its_calculated_nodes()
    {
        // One hierarchy with a tag nested in a tag, plus one sum definition whose single part
        // counts tag t2 with multiplier 2.
        const string xml = """
            <TagHierarchies>
              <TagHierarchy Id="h1" Name="Outcome" Group="Stats" Perspective="Box Score">
                <Tag Id="t1" Name="Shot" Color="#FF0000">
                  <Tag Id="t2" Name="Made" />
                </Tag>
              </TagHierarchy>
              <CalculatedDefinitions>
                <SumCalculatedDefinition Name="Points" Perspective="Box Score" PerspectiveNodeIndex="3">
                  <Part SourceDefinitionId="t2" Multiplier="2" />
                </SumCalculatedDefinition>
              </CalculatedDefinitions>
            </TagHierarchies>
            """;

        // The stream overload returns a pair: the hierarchies and the calculated definitions.
        var (hierarchies, calculated) = TagHierarchyFileLoader.LoadHierarchy(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

        var hierarchy = Assert.Single(hierarchies);
        Assert.Equal(("h1", "Outcome", "Box Score"), (hierarchy.Id, hierarchy.Name, hierarchy.Perspective));
        var shot = Assert.Single(hierarchy.Tags);
        Assert.Equal("#FF0000", shot.Color);
        Assert.Equal("Made", Assert.Single(shot.Tags).Name);
        // The SumCalculatedDefinition element comes back as a SumNodeDefinition, keeping its
        // part's multiplier of 2.
        var sum = Assert.IsType<SumNodeDefinition>(Assert.Single(calculated));
        Assert.Equal(2, sum.SumParts.Single().Multiplier);
    }

    // The basketball file the repository asks for by name ships with the program: its box score
    // hierarchy holds the tags a team site publish counts, so a practice edit tagged with them publishes.
    [Fact]
    public void The_basketball_hierarchy_file_holds_the_box_score_that_team_site_publishing_counts()
    {
        // The name overload locates the file itself; only the hierarchies are checked here.
        var (hierarchies, _) = TagHierarchyFileLoader.LoadHierarchy("BasketballTagHierarchy.xml");

        // Exactly one hierarchy must count as a box score hierarchy, and Flatten lets the tag id
        // be found at any depth of nesting.
        var boxScore = Assert.Single(hierarchies.GetBoxScoreHierarchies());
        Assert.Contains(boxScore.Tags.Flatten(), t => t.Id == BasketballTagHierarchyConstants.TwoFGMNodeId);
    }
}
