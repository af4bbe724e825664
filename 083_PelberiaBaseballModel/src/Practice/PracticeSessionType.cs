using System.ComponentModel.DataAnnotations;

namespace Pelberia.Baseball.Model.Practice
{
    /// <summary>
    /// Unknown is the zero default, used when the session type is not set.
    /// </summary>
    public enum PracticeSessionType
    {
        Unknown,
        SimGame,
        Bullpen,
        BattingPractice,
        TrainingWorkout,
        InfieldPitchers,
        OutfieldCatchers,
        Fielding,
        Baserunning,
        Situation,
        JustPlay,

        // Named by the data filters and reports of the baseball model.
        LiveScrimmage,
        HitTrax,
        LiveAtBats,
        SoftwareTutorial,
        OverlayedByTutorial,
        SlowMotion,
        Tracking,
        BattingNonGame,
        UpdatedLineup,
        Fielder,
        Warmup,
        BoxScore,
        Hitting,
        Pitching,
        StealSimulation,
        PracticeSession,
        BullpenPlanning,
        LiveAtBat,

        // Named by the chart model's practice events (104).
        Video,
        Swing,

        // Named by the baseball view models (075).
        Session,
        Root,
        PitchVelocity,
        Performance,
        MultiPitcher,
        SinglePitcher,

        // Named by the baseball app's converters (087).
        BatterTrackingPS,
        // Named by the localization service (075): a session made in the visual editor.
        VisualEditor,
        // Named by the main view model (075): a lines practice, whose video goes to the editor as is.
        Lines,
        // Named by the baseball data service (075): a lesson (not a stadium session) and a custom session.
        Lesson,
        Custom,
        // Named by the side-by-side video view model (075): a set pitcher session, whose playlist is kept as given.
        SetPitcher,
    }
}
