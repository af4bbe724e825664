/*
 * Describes validation findings with three enums: a category for the area checked, an error type
 * for the specific rule broken, and a severity. All three use implicit numbering from zero, with
 * None or Information as the zero value. Inserting a member anywhere but the end shifts every
 * later number.
 */
namespace LanvaLix.Operations;

/// <summary>
/// Zero is None; the other categories cover assets, events, game info, pitch data, pitch types,
/// runs and computer vision.
/// </summary>
public enum ValidationCategory
{
    None,
    Asset,
    Event,
    GameInfo,
    PitchData,
    PitchType,
    Runs,
    ComputerVision
}

/// <summary>
/// Each member names one rule. The rules cover asset timing and order, at-bat counts, batters and
/// pitchers and their teams, innings, batting order, handedness, ball-in-play tags, fielders, pitch
/// types and velocity, runs, and computer-vision events.
/// </summary>
public enum ValidationErrorType
{
    None,
    AssetDurationTooLong,
    AssetStartTimeTooClose,
    InvalidAssetOrder,
    NumberOfBallsInAtBat,
    NumberOfStrikesInAtBat,
    MissingWalkEvent,
    MissingBallForWalkEvent,
    HitEventNotLastInAtBat,
    InvalidStrikeout,
    InvalidWalk,
    HasNote,
    HasFlag,
    HangTime,
    GroundBallTime,
    MissingAtBatPitcher,
    MissingPitcher,
    MissingAtBatBatter,
    MissingBatter,
    AtBatBatterNotInOffenseTeam,
    BatterNotInOffenseTeam,
    AtBatPitcherNotInDefenseTeam,
    PitcherNotInDefenseTeam,
    InvalidInningNumber,
    InningHalfWithLessThan3Outs,
    InvalidTopOffenseTeam,
    InvalidBottomOffenseTeam,
    InvalidBatOrder,
    /// <summary>
    /// The three duplicate checks test batting order, player and position separately.
    /// </summary>
    DuplicateBatOrder,
    DuplicatePlayer,
    DuplicatePosition,
    SameBatterInSubsequentAtBats,
    InconsistentPitcherHandedness,
    NonDefaultPitcherHandedness,
    NonMatchingIngestedPitcherHandedness,
    NonMatchingIngestedBatterHandedness,
    NonMatchingIngestedPitchDelivery,
    UnknownPitchResult,
    BIPTypeNotSetWhenHitQualityIsSet,
    BIPTypeNotSetForBallInPlayOnLastPitchInAtBat,
    HitQualityNotSetWhenBIPTypeIsSet,
    PitchLocationNotSetWhenPitchTypeIsSet,
    LandingLocationNotSetRule,
    MissingFielderOnHitIntoPlay,
    MissingFielderOnBaseRunnerEvent,
    MissingSwingType,
    MissingBuntType,
    MissingFielderErrorWhenFieldErrorTagged,
    MissingFielderErrorOnErroneousBaseRunnerEvent,
    MissingFielderOnPickoffEvent,
    MissingRunnerOnPickOffAttempt1B,
    MissingRunnerOnPickOffAttempt2B,
    MissingRunnerOnPickOffAttempt3B,
    InvalidFielderOnPitcherPickOffAttempt,
    InvalidFielderOnCatcherPickOffAttempt,
    UnexpectedWindupPitchDelivery,
    UnexpectedStretchPitchDelivery,
    MissingHitIntoPlayForBIPType,
    MissingHitIntoPlayForHitQuality,
    MissingHitIntoPlayForAtBatBIPResult,
    InvalidBIPTypeOnInfieldFlyRule,
    InvalidBIPTypeOnHomeRun,
    InvalidBIPTypeOnSacBunt,
    InvalidBIPTypeOnSacFly,
    InvalidBIPTypeOnFieldersChoice,
    InvalidHitQualityOnPopupOrFlare,
    InvalidHitQualityOnHomeRun,
    InvalidHitQualityOnBuntGroundBall,
    UnexpectedDoublePlayAtBatResult,
    UnexpectedTriplePlayAtBatResult,
    InvalidFielderOnFlyout,
    InvalidFielderOnPopout,
    InvalidFielderOnGroundout,
    InvalidFielderOnHit,
    InvalidFielderOnFieldersChoice,
    InvalidFielderOnSacFly,
    InvalidFielderOnSacBunt,
    InvalidFielderTagsOnFieldingError,
    InvalidFielderTagsOnThrowingError,
    InvalidFielderTagsOnReceivingError,
    InvalidFielderInSequenceOnThrowTo1B,
    InvalidFielderInSequenceOnThrowTo2B,
    InvalidFielderInSequenceOnThrowTo3B,
    InvalidPitchResult,
    MissingBIPResult,
    MissingRunnerGoingOnRunType,
    SacBuntMustHaveRunnerAndNoFullSwing,
    UnknownPitchType,
    NonFastball3Balls0Strikes,
    SliderOrCurveballOnOppositeHandedBatter,
    NonFastballAsFirstPitch,
    NonFastballWhenMoreBallsThenStrikes,
    PitchVelocity,
    ChangeupWhenEqualHandedBatter,
    PitchTypeNotSetWhenPitchLocationIsSet,
    PitchTypeNotAllowedInCollegeLeague,
    ScrewballWhenSoftballLeftHandedPitcher,
    /// <summary>
    /// The computer-vision rules run from here to the end of the enum.
    /// </summary>
    DuplicateRuns,
    DuplicateCvEvents,
    CvEventStartTime,
    InvalidCvEventType,
    SkippedCvEvent,
    SkippedPreviousCvEvent,
    /// <summary>
    /// DuplicateCvEvent and DuplicateCvEvents (two lines up) are two distinct values with distinct
    /// numbers.
    /// </summary>
    DuplicateCvEvent
}

/// <summary>
/// Values are not ordered by seriousness: Warning (2) comes after Error (1), so numeric comparison
/// does not rank severity.
/// </summary>
public enum ValidationSeverity
{
    Information,
    Error,
    Warning
}
