using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.View.Converters;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Tagging;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// The playlist's tag columns (Tags, Pelberia Tags, Player, Play Type, Play Call) bind a row's
    /// tags and show them as the text the tags info provider makes of them; the column is read-only.
    /// </summary>
    public abstract class TagsColumnConverterBase(ITagsInfoProvider tagsInfoProvider) : BaseColumnValueConverter
    {
        protected ITagsInfoProvider TagsInfo { get; } = tagsInfoProvider;

        protected abstract string Convert(IEnumerable<EventTag> tags);

        public override object Convert(object value, CultureInfo culture)
            => value is IEnumerable<EventTag> tags ? Convert(tags) : string.Empty;

        public override object ConvertBack(object value, CultureInfo culture) => value;
    }

    public class TagsConverter(ITagsInfoProvider tagsInfoProvider) : TagsColumnConverterBase(tagsInfoProvider), ITagsConverter
    {
        protected override string Convert(IEnumerable<EventTag> tags) => TagsInfo.GetInfo(tags);
    }

    /// <summary>The sport's tags but its play types and play calls, which have columns of their own.</summary>
    public class SportExcludingPlayTypeAndPlayCallTagsConverter(ITagsInfoProvider tagsInfoProvider)
        : TagsColumnConverterBase(tagsInfoProvider), ISportExcludingPlayTypeAndPlayCallTagsConverter
    {
        protected override string Convert(IEnumerable<EventTag> tags)
        {
            var sportTags = tags.GetSportEventTags().Cast<EventTag>().ToArray();
            var excluded = TagsInfo.GetEventTagsInHierarchy(sportTags, HierarchyType.PlayType)
                .Concat(TagsInfo.GetEventTagsInHierarchy(sportTags, HierarchyType.PlayCall));
            return TagsInfo.GetInfo(sportTags.Except(excluded));
        }
    }

    public class PlayerTagsConverter(ITagsInfoProvider tagsInfoProvider) : TagsColumnConverterBase(tagsInfoProvider), IPlayerTagsConverter
    {
        protected override string Convert(IEnumerable<EventTag> tags) => TagsInfo.GetPlayersInfo(tags);
    }

    public class PlayTypeConverter(ITagsInfoProvider tagsInfoProvider) : TagsColumnConverterBase(tagsInfoProvider), IPlayTypeConverter
    {
        protected override string Convert(IEnumerable<EventTag> tags) => TagsInfo.GetPlayType(tags, true);
    }

    public class PlayCallConverter(ITagsInfoProvider tagsInfoProvider) : TagsColumnConverterBase(tagsInfoProvider), IPlayCallConverter
    {
        protected override string Convert(IEnumerable<EventTag> tags) => TagsInfo.GetPlayCall(tags);
    }

    /// <summary>The Team column binds the row itself: its teams' tags are read against the row's game.</summary>
    public class TeamTagsConverter(ITagsInfoProvider tagsInfoProvider) : BaseColumnValueConverter, ITeamTagsConverter
    {
        public override object Convert(object value, CultureInfo culture)
            => value is IPlaylistViewColumnContent row && row.Tags != null ? tagsInfoProvider.GetTeamsInfo(row.Tags, row.GameRef) : string.Empty;

        public override object ConvertBack(object value, CultureInfo culture) => value;
    }
}
