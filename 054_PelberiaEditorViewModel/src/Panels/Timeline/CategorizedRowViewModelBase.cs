/*
 * Base for timeline rows grouped under an optional team tag and an optional player tag. Each tag
 * given deepens Level by one. Matching compares tag text ordinally, so a row without a tag matches
 * a null tag.
 */
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal abstract class CategorizedRowViewModelBase<T> : RowViewModel<T>, ICategorizedRowViewModel, ITimelineRowWithParent
    {
        public EventTag Player { get; }
        public EventTag Team { get; }
        public RowViewModel Parent { get; set; }

        public CategorizedRowViewModelBase(T data, EventTag teamTag = null, EventTag playerTag = null) : base(data)
        {
            Team = teamTag;
            Player = playerTag;

            // Example: if the base sets Level to L, a row with both team and player gets L + 2,
            // and one with only a team gets L + 1.
            if (Team != null)
            {
                Level += 1;
            }

            if (Player != null)
            {
                Level += 1;
            }
        }

        public bool IsCategoryMatch(EventTag teamTag, EventTag playerTag)
        {
            return IsTeamMatch(teamTag) && IsPlayerMatch(playerTag);
        }

        public bool IsPlayerMatch(EventTag playerTag)
        {
            // CompareOrdinal treats two nulls as equal, and the comparison is case-sensitive.
            return string.CompareOrdinal(Player?.Text, playerTag?.Text) == 0;
        }

        public bool IsTeamMatch(EventTag teamTag)
        {
            return string.CompareOrdinal(Team?.Text, teamTag?.Text) == 0;
        }    
        
        protected string GetTeamTypeIdentityPart(TimelineTeamType teamType)
        {
            // Regular adds nothing to an identity. Any other unlisted value throws
            // NotSupportedException.
            return teamType switch
            {
                TimelineTeamType.Regular => string.Empty,
                TimelineTeamType.Offense => "Off",
                TimelineTeamType.Defense => "Def",
                _ => throw new System.NotSupportedException($"{teamType} is not supported here!"),
            };
        }
    }
}
