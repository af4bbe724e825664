/*
 * Members have no explicit values, so they take 0 through 19 in declaration order; inserting or
 * reordering members changes later stored numbers.
 */
namespace Pelberia.Client.Controls.Timeline;

public enum PlayType
{
    Transition,
    PostUp,
    PostUpSingle,
    PostUpHardDouble,
    PostUpCommit,
    PnRBallHandler,
    PnRBallHandlerSingle,
    PnRBallHandlerTrap,
    PnRBallHandlerCommit,
    PnRRollMan,
    Iso,
    IsoSingle,
    IsoCommit,
    OffScreen,
    HandOff,
    SpotUp,
    Cut,
    OffReb,
    OffRebReset,
    OffRebPutBack,
}
