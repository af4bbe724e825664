/*
 * Checks the basketball effective field goal percentage stat. Tags are fed in by node id, and the
 * formatted count is blank when there are no attempts.
 */
using LanvaLix.Tagging;
using Pelberia.Editor.ViewModel.Model.BoxScore;

namespace Pelberia.Tests.EditorApp;

public class BoxScoreStatsTests
{
    /// <summary>
    /// Node ids of the made and attempted two and three point shots that the stat is fed.
    /// </summary>
    private const string TwoPointMade = "5ec301601ab896dfbeba54b1";
    private const string ThreePointMade = "5e456a24cdfb44a81c4b2c42";
    private const string TwoPointAttempt = "5e0f98c1b28a094a88269694";
    private const string ThreePointAttempt = "5e456a24cdfb44a81c4b2c40";

    [Fact]
    public void Effective_field_goal_percentage_counts_a_made_three_as_one_and_a_half_field_goals()
    {
        var efg = new BasketballEFGPercentageBoxScoreStat();
        foreach (var nodeId in new[] { TwoPointMade, ThreePointMade, TwoPointAttempt, TwoPointAttempt, TwoPointAttempt, ThreePointAttempt })
        {
            var tag = new EventTag { NodeId = nodeId };
            // Only tags the stat includes are added, as its caller would filter them.
            if (efg.IncludesTag(tag))
            {
                efg.AddTag(tag);
            }
        }

        // (1 + 1 + 0.5) made of 4 attempts
        Assert.Equal(62.5m.ToString("N1"), efg.GetFormattedCount());
    }

    [Fact]
    public void A_percentage_without_attempts_is_left_blank()
    {
        var efg = new BasketballEFGPercentageBoxScoreStat();

        // A made shot alone gives no attempts, so the formatted count comes back as an empty
        // string.
        efg.AddTag(new EventTag { NodeId = TwoPointMade });

        Assert.Equal("", efg.GetFormattedCount());
    }
}
