/*
 * Both tests point the shared video-angle resources at a data filter resource manager, then reach
 * AnglePlayersState's private static angle picker by reflection. They call it with two angle-name
 * arrays and a filter angle, and check which name it returns.
 */
using System.Reflection;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.VideoPlayer.Avalonia;

namespace Pelberia.Tests.BaseballViews;

// The multi-angle player picks the pane's angle from the data filter's camera angles by the angles' rank.
public class AnglePlayersStateTests
{
    [Fact]
    public void The_filter_angle_gives_way_to_a_selected_angle_ranked_after_it()
    {
        // This static setting must be in place before Localize and Order run.
        SharedResourcesManager.VideoAngles = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter.ResourceManager;
        // Holds three localized names in the order VideoAngles.Order gives; the test uses only
        // their indexes.
        var ranked = VideoAngles.Order(new[] { VideoCameraAngle.Broadcast, VideoCameraAngle.CF, VideoCameraAngle.HighHome }
            .Select(VideoAngles.Localize)).ToArray();
        var pick = typeof(AnglePlayersState).GetMethod("GetFirstAvailableDataFilterSelectedAngleOrDefault", BindingFlags.NonPublic | BindingFlags.Static)!;

        // Both arrays hold ranks 0 and 2, and the filter angle is rank 1, absent from both. The
        // expected pick is rank 2, the one ranked after it.
        var angle = pick.Invoke(null, new object[] { new[] { ranked[0], ranked[2] }, new[] { ranked[0], ranked[2] }, ranked[1] });

        Assert.Equal(ranked[2], angle);
    }

    [Fact]
    public void Two_angles_missing_from_the_ranking_still_give_a_pick()
    {
        SharedResourcesManager.VideoAngles = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter.ResourceManager;
        var first = VideoAngles.Order(new[] { VideoCameraAngle.Broadcast, VideoCameraAngle.CF }.Select(VideoAngles.Localize)).First();
        var pick = typeof(AnglePlayersState).GetMethod("GetFirstAvailableDataFilterSelectedAngleOrDefault", BindingFlags.NonPublic | BindingFlags.Static)!;

        // Neither camera name is in the ranking, and the second array holds only Camera 8, which
        // is expected back.
        var angle = pick.Invoke(null, new object[] { new[] { "Camera 7", "Camera 8" }, new[] { "Camera 8" }, first });

        Assert.Equal("Camera 8", angle);
    }
}
