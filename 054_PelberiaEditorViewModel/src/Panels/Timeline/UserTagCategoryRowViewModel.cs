/*
 * Aggregating category row for user tags, named by a category string at a level chosen by the
 * caller, and scoped by team, player and team type. Both match methods always return false, so the
 * row never claims a tag directly.
 */
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

class UserTagCategoryRowViewModel : CategorizedRowViewModelBase<string>, IAggregationRow, ICategoryRow, IHierarchicalTagOrderedRow
{
    public UserTagCategoryRowViewModel(string categoryName, ushort level, int tagOrderIndex, TimelineTeamType teamType,
        EventTag teamTag = null, EventTag playerTag = null) : base(categoryName, teamTag, playerTag)
    {
        Title = categoryName;
        // e.g. index 2 and category "Moves" give "2Moves".
        TagOrderIndex = tagOrderIndex.ToString() + categoryName;
        TeamType = teamType;
        Level = level;
    }

    public string CategoryName => Data;
    public EventTag Referral => new() { Text = CategoryName };
    public string TagOrderIndex { get; }
    public TimelineTeamType TeamType { get; }
    protected override string IdentityUniquePrefix => "UTC";
    /// <summary>
    /// The category name is part of the identity, so two categories under the same team, player and
    /// team type still get different identities.
    /// </summary>
    public override string Identity => $"{base.Identity};{Team?.Text};{Player?.Text};{CategoryName};{GetTeamTypeIdentityPart(TeamType)}";

    public bool IsMatch(EventTag tag)
    {
        // do not allow for those tags
        return false;
    }

    public bool IsMatch(EventTag tag, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType)
    {
        // for those tags not match
        return false;
    }
}
