using HeatMap.Model.Entities;
using Pelberia.HeatMap.Model;

namespace Pelberia.Tests.TelvaRia;

// The heat map's shot classes: a shot is transition only when its root is the transition node
// and the ball was not delivered; out-of-bounds flags count only for half-court shots.
public class ShotFilterTests
{
    [Fact]
    public void DeliveredTransitionShotIsHalfCourtAndKeepsItsOutOfBoundsFlag()
    {
        var shot = new Shot { iRootNodeID = (uint)Enumeration.PlayType.Transition, bSideOOB = true, arrPlayString = ",220," };

        Assert.True(FilterHelper.IsTransition(shot));
        Assert.False(FilterHelper.IsSideOOB(shot));

        shot.bBallDelivered = true;

        Assert.True(FilterHelper.IsHalfCourt(shot));
        Assert.True(FilterHelper.IsSideOOB(shot));
    }
}
