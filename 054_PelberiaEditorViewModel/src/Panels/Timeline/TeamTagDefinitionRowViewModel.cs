/*
 * Root row for a team tag, bold with the root fill, that heads the team's rows in the timeline.
 * For offense and defense team types the title gets an "Offense - " or "Defense - " prefix.
 * TeamOrder gives a sort key that places synergy teams ahead of the others. Only the one-argument
 * match is supported; the categorized overload throws.
 */
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;
using System;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// Rowviewmodel for teamtag which is a root.  it has no function but for binding
/// </summary>
class TeamTagDefinitionRowViewModel : RowViewModel<EventTag>, ICategoryRow, IRootCategoryRow, ITimelineRowWithParent, IRowWithChildrenInSelection
{
    public EventTag Referral { get; }
    public TimelineTeamType TeamType { get; }
    public string TeamName => Referral.Text;
    public RowViewModel? Parent { get; set; }
    public string TeamOrder { get; }
    public override RowFillVariant FillVariant => RowFillVariant.Root;
    public override bool IsTitleBold => true;

    public TeamTagDefinitionRowViewModel(EventTag tag, bool isSynergyTeam, bool isAwayTeam, TimelineTeamType teamType) : base(tag)
    {
        Referral = tag;
        TeamType = teamType;
        Title = tag.Text;
        Level = 0;
        // Regular team types keep the plain tag text as the title.
        if(TeamType != TimelineTeamType.Regular)
        {
            if(TeamType == TimelineTeamType.Offense)
            {
                Title = "Offense - " + tag.Text;
            }
            else if(TeamType == TimelineTeamType.Defense) 
            {
                Title = "Defense - " + tag.Text;
            }
        }


        // isAwayTeam only counts for synergy teams. Ordinally, "aHome" sorts before "sHome", which
        // sorts before "zHome", so an ascending sort puts the away synergy team first and
        // non-synergy teams last.
        if (!isSynergyTeam)
        {
            TeamOrder = "z" + TeamName;
        }
        else
        {
            if (isAwayTeam)
            {
                TeamOrder = "a" + TeamName;
            }
            else
            {
                TeamOrder = "s" + TeamName;
            }
        }
    }



    public bool IsMatch(EventTag tag)
    {

        var sportEventTag = tag as SportEventTag;

        // if tag is a sport event tag
        if (sportEventTag != null && sportEventTag.TeamTagText == TeamName && sportEventTag.PlayerTagText == null)
        {
            return true;
        }
        else
        {
            // The fallback compares text ordinally. A null tag gives null text here, which equals
            // Data's text only when that is also null.
            return string.CompareOrdinal(Data?.Text, tag?.Text) == 0;
        }
    }

    public bool IsMatch(EventTag tag, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType)
    {
        // Throws NotSupportedException, so callers have to match this row with the one-argument
        // overload.
        throw new NotSupportedException();
    }
}
