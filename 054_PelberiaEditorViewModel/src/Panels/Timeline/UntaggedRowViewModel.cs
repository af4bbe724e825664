/*
 * Row collecting clips tagged "Untagged", at level 1 under a team or level 0 without one. Its
 * identity adds the team text, so each team's untagged row stays distinct.
 */
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal class UntaggedRowViewModel : RowViewModel, IRowViewModel, IAggregationRow, ITimelineRowWithParent
    {
        private static string TITLE = "Untagged";

        public EventTag Referral => new EventTag() { Text = TITLE };
        public RowViewModel Parent { get; set; }
        public EventTag Team { get; set; }

        protected override string IdentityUniquePrefix => "U";

        public override bool IsTitleItalic => true;

        /// <summary>
        /// Example: team "A" gives base identity + ";A", and no team gives base identity + ";".
        /// </summary>
        public override string Identity => base.Identity + ";" + Team?.Text;

        public TimelineTeamType TeamType { get; }

        public UntaggedRowViewModel(EventTag team, TimelineTeamType teamType)
        {
            Team = team;
            Title = TITLE;
            Level = (ushort)((team != null) ? 1 : 0);
            this.TeamType = teamType;
        }

        public bool IsMatch(EventTag tag)
        {
            // Case-sensitive ordinal check on the tag's text; tag itself must not be null.
            return string.CompareOrdinal(tag.Text, TITLE) == 0;
        }

        public bool IsMatch(EventTag tag, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType)
        {
            // Matches only with no player tag, the same team text (two null teams match) and the
            // same team type.
            return teamTag?.Text == Team?.Text && playerTag == null && teamType == this.TeamType && IsMatch(tag);
        }
    }
}
