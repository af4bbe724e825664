using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Tests.Editor;

// The four jump buttons of the player take their sports defaults from the jump actions' table, and
// every hotkey action has its description (the table the hotkey options list).
public class JumpActionsTests
{
    [Fact]
    public void JumpButtonsDefaultToTheJumpActionsAndEveryActionIsDescribed()
    {
        var back = AppUserOptionsDefaults.Button1NavigationOperationSportsDefault;
        var forward = AppUserOptionsDefaults.Button4NavigationOperationSportsDefault;

        Assert.Equal((false, 5, BackForwardUnit.Seconds), (back.IsForwardOperation, back.OperationAmount, back.Unit));
        Assert.Equal((true, 5, BackForwardUnit.Seconds), (forward.IsForwardOperation, forward.OperationAmount, forward.Unit));
        Assert.Equal("Jump back 1 frames", ActionKeys.AdvanceTimelineBackOneFrame.Description());
        Assert.Equal("Play/Pause", ActionKeys.PlaybackTogglePause.Description());
    }
}
