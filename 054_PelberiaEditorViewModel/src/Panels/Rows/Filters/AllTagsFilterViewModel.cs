/*
 * Event tag filter that turns on both the player-tag and team-tag switches of its base class and
 * passes every constructor argument, including the optional hierarchy repository, straight
 * through.
 */
using System.Collections;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Controls;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters;

public class AllTagsFilterViewModel : EventTagFilterViewModel
{
    public AllTagsFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null)
        : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
    {
    }

    protected override bool IncludePlayerTags => true;

    protected override bool IncludeTeamTags => true;
}
