namespace LanvaLix.Baseball.Practice;

/// <summary>
/// Unknown = 0 is the default session type.
/// </summary>
public enum PracticeSessionType
{
    Unknown = 0,
    SimGame = 1,
    Bullpen = 2,
    BattingPractice = 3,
    TrainingWorkout = 4,
    // Named by the multi-game practice events: a pitch-velocity session has no batting order.
    PitchVelocity = 5,
    // Named by the multi-game pitches: a session that logs where each hit lands.
    HitTrajectory = 6
}
