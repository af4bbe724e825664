/*
 * Checks that TagsInfoProvider.GetEventTagsInHierarchy keeps only the tags whose TagHierarchyId
 * belongs to the hierarchy named for the requested HierarchyType. The provider learns which id
 * goes with which name from the repository's parameterless Get.
 */
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Data;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Services.Tagging;
using LanvaLix.Tagging;

namespace Pelberia.Tests.Editor;

public class TagsInfoProviderTests
{
    /// <summary>
    /// User context with no current profile whose events accept handlers and ignore them.
    /// </summary>
    private sealed class User : IUserContext
    {
        public bool IsAuthenticated => true;
        public IUserProfile? Current => null;
        public event Action? Changed { add { } remove { } }
        public event Action Loaded { add { } remove { } }
    }

    /// <summary>
    /// Repository that answers the parameterless Get with the hierarchies given and gives no
    /// calculated nodes. Its other lookups throw, so the test fails if the provider calls them.
    /// </summary>
    private sealed class Hierarchies(params TagHierarchy[] hierarchies) : ITagHierarchyRepository
    {
        public IEnumerable<TagHierarchy> Get() => hierarchies;
        public IEnumerable<TagDefinition> Get(string hierarchyId) => throw new NotSupportedException();
        public CalculatedNodeDefinition[] GetCalculatedNodes() => [];
        public HierarchyModel GetOrAddSportTagNodeByConvention(string hierarchyName, string tagName) => throw new NotSupportedException();
        public HierarchyModel GetTagNodeByConvention(string hierarchyName, string tagName = null) => throw new NotSupportedException();
    }

    [Fact]
    public void Points_and_periods_tags_are_the_tags_of_the_hierarchies_of_those_names()
    {
        // Three hierarchies that are tied to Points and Periods only by name. User Tags matches
        // neither type.
        var provider = new TagsInfoProvider(new User(), new Hierarchies(
            new TagHierarchy("h-points", "Points", "g", "p"),
            new TagHierarchy("h-periods", "Periods", "g", "p"),
            new TagHierarchy("h-other", "User Tags", "g", "p")));
        var two = new EventTag { Text = "2", TagHierarchyId = "h-points" };
        var q1 = new EventTag { Text = "Q1", TagHierarchyId = "h-periods" };
        var mine = new EventTag { Text = "mine", TagHierarchyId = "h-other" };

        // The same three tags are filtered twice, and each hierarchy type keeps only its own tag.
        Assert.Equal([two], provider.GetEventTagsInHierarchy([two, q1, mine], HierarchyType.Points));
        Assert.Equal([q1], provider.GetEventTagsInHierarchy([two, q1, mine], HierarchyType.Periods));
    }
}
