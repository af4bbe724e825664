/*
 * Checks the extension rules that decide whether a clip belongs on a timeline row. Team and player
 * come either from a SportEventTag's own team, player and possession fields, or from separate tags
 * recognised by hierarchy id. A tag filter keeps tags it names.
 */
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Tests.Editor;

public class TimelineClipRulesTests
{
    /// <summary>
    /// Minimal clip row over the given tags. These tests never reach its timings or cloning.
    /// </summary>
    private sealed class Clip(params EventTag[] tags) : CustomerClipRowBaseViewModel(new CustomerClipState(new EditorClip { Tags = tags.ToList() }))
    {
        public override MediaContentType ContentType => default;
        protected override IPlaybackTimings InitTimings(CustomerClipState model) => null!;
        public override CustomerClipRowBaseViewModel Clone() => throw new NotSupportedException();
        public override CustomerClipRowBaseViewModel CloneForCustomEdit() => throw new NotSupportedException();
    }

    /// <summary>
    /// Hierarchy id sets that say which tags count as team tags and which as player tags.
    /// </summary>
    private static readonly HashSet<string> Teams = ["h-teams"];
    private static readonly HashSet<string> Players = ["h-players"];

    [Fact]
    public void A_sport_tag_puts_its_clip_on_a_team_row_only_when_that_tag_names_the_team_and_the_possession()
    {
        var clip = new Clip(new SportEventTag { Text = "Shot", NodeId = "n-shot", TeamTagText = "Lakers", PlayerTagText = "Ann", PossessionType = PossessionType.Offense });

        // Team matching ignores case here, since lakers finds Lakers. A defense possession misses
        // an offense tag, and another team misses altogether.
        Assert.True(clip.GetIsClipIncludedWithPossession("lakers", Teams, null, Players, null, TimelineTeamType.Offense.GetPossessionType(), true));
        Assert.False(clip.GetIsClipIncludedWithPossession("Lakers", Teams, null, Players, null, TimelineTeamType.Defense.GetPossessionType(), true));
        Assert.False(clip.GetIsClipIncludedWithPossession("Bulls", Teams, null, Players, null, TimelineTeamType.Regular.GetPossessionType(), true));
        // With no team requested, the player text plus the node id and its text are enough.
        Assert.True(clip.GetIsClipIncluded(null, Teams, "Ann", Players, "n-shot", "Shot"));
    }

    [Fact]
    public void Separate_team_player_and_stat_tags_put_the_clip_on_the_stat_row_of_that_team_and_player()
    {
        // No sport tag here: the team and player come from tags whose hierarchy ids are in Teams
        // and Players.
        var clip = new Clip(new EventTag { Text = "Lakers", TagHierarchyId = "h-teams" },
            new EventTag { Text = "Ann", TagHierarchyId = "h-players" },
            new EventTag { Text = "Shot", NodeId = "n-shot", TagHierarchyId = "h-stats" });

        Assert.True(clip.GetIsClipIncluded("Lakers", Teams, "Ann", Players, "n-shot", "Shot"));
        Assert.False(clip.GetIsClipIncluded("Bulls", Teams, null, Players, "n-shot", "Shot"));
        Assert.False(clip.GetClipHasMissingTeam(Teams));
        Assert.False(clip.GetClipHasMissingPlayer(Players, Teams));
        // A stat tag alone leaves the clip without a player.
        Assert.True(new Clip(new EventTag { Text = "Shot", TagHierarchyId = "h-stats" }).GetClipHasMissingPlayer(Players, Teams));
    }

    [Fact]
    public void The_tag_filter_keeps_tags_named_in_it_and_a_sport_tag_whose_team_is_named()
    {
        // An Or filter that includes only Lakers, with both other filters empty.
        var filters = new AppliedTimelineFilters(
            new FilterModel(FilterOperatorOption.Or, [new SelectionModel("Lakers", FilterSelectionState.Included)]),
            FilterModel.Empty, FilterModel.Empty);

        Assert.True(new EventTag { Text = "Lakers" }.GetIsTagIncludedByFilters(filters, []));
        // A sport tag gets through by its team's name even though its own text is not in the
        // filter.
        Assert.True(new SportEventTag { Text = "Shot", TeamTagText = "Lakers" }.GetIsTagIncludedByFilters(filters, []));
        Assert.False(new EventTag { Text = "Shot" }.GetIsTagIncludedByFilters(filters, []));
        // Empty filters keep any tag.
        Assert.True(new EventTag { Text = "Shot" }.GetIsTagIncludedByFilters(AppliedTimelineFilters.Empty, []));
    }
}
