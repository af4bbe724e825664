/*
 * Timeline row for a single event tag, with optional team and player tags that only feed into its
 * identity.
 */
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

class EventTagRowViewModel : RowViewModel<EventTag>, ITimelineRowWithParent
{
    public EventTagRowViewModel(EventTag data, EventTag teamTag = null, EventTag playerTag = null) : base(data)
    {
        TeamTag = teamTag;
        PlayerTag = playerTag;
        Title = data.Text;
    }

    public EventTag TeamTag { get; }
    public EventTag PlayerTag { get; }
    public EventTag Referral => Data;
    public RowViewModel? Parent { get; set; }

    protected override string IdentityUniquePrefix => "ET";

    /// <summary>
    /// A null team or player gives an empty segment, e.g. a team "Home" with no player ends in
    /// ";Home;".
    /// </summary>
    public override string Identity => $"{base.Identity};{TeamTag?.Text};{PlayerTag?.Text}";

    public bool IsMatch(EventTag tag)
    {
        // if tag exactly equal
        if (tag == Data)
        {
            return true;
        }

        // if text of tag is equal
        return string.CompareOrdinal(tag.Text, Data.Text) == 0;
    }

    public bool IsMatch(EventTag? tag, EventTag? teamTag, EventTag? playerTag, TimelineTeamType teamType)
    {
        // The categorized overload matches only when neither a team tag nor a player tag is
        // passed, and it ignores teamType and the row's own TeamTag and PlayerTag.
        return teamTag == null && playerTag == null && IsMatch(tag);
    }
}
