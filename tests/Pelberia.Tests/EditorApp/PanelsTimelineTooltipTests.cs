/*
 * Calls the non-public GetToolTipData of CustomEditSequencerBridge through reflection on a clip
 * built in memory, and checks that the title, the user tags and the two teams' abbreviations reach
 * the tooltip data.
 */
using System.Reflection;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Tests.EditorApp;

public class PanelsTimelineTooltipTests
{
    [Fact]
    public void A_clip_tooltip_shows_its_user_tags_and_the_teams_of_its_game()
    {
        // Only an empty CustomerEdit is given and the other two arguments are null, since the
        // tooltip is built from the clip alone.
        var bridge = new CustomEditSequencerBridge(new CustomerEdit(), null!, null!);
        var clip = new CustomerClipState(new EditorClip
        {
            CustomerClip = new CustomerClip
            {
                Title = "Fast break",
                Game = new GameRef
                {
                    HomeTeam = new TeamRef { FullName = "Lions", Abbr = "LIO" },
                    AwayTeam = new TeamRef { FullName = "Bears", Abbr = "BEA" },
                },
            },
            Tags = [new EventTag { Text = "Transition", IsUserTag = true }],
        });

        var getToolTipData = typeof(CustomEditSequencerBridge).GetMethod("GetToolTipData", BindingFlags.Instance | BindingFlags.NonPublic)!;
        // Invoke returns object, so the result is cast to CustomerClipTooltipData.
        var tooltip = (CustomerClipTooltipData)getToolTipData.Invoke(bridge, [clip])!;

        Assert.Equal("Fast break", tooltip.IncidentTitle);
        Assert.Equal(["Transition"], tooltip.UserTags.Select(t => t.Text));
        Assert.Equal("LIO", tooltip.GameData!.HomeTeam!.Abbr);
        Assert.Equal("BEA", tooltip.GameData.AwayTeam!.Abbr);
    }
}
