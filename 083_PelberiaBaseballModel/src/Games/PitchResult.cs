/*
 * Names each outcome a pitch record can carry, from called and swinging strikes to balls in play,
 * plus values for missing data or video.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum PitchResult
    {
        /// <summary>
        /// None (0) and Unknown (1) are separate values, so an unset field and an unknown result
        /// can be told apart.
        /// </summary>
        None,
        Unknown,
        AutomaticBall,
        Ball,
        BallInDirt,
        CalledStrike,
        CalledThirdStrike,
        FoulBall,
        FoulBallOnPitchout,
        FoulBunt,
        FoulTip,
        FoulTipOnBunt,
        HitByPitch,
        HitIntoPlay,
        HitIntoPlayOnPitchout,
        IntentionalBall,
        MissedBunt,
        NoPitch,
        Pitchout,
        Strike,
        SwingingPitchout,
        SwingingStrike,
        NoData,
        VideoNotAvailable,

        // Named by the chart model's pitch result categories (104).
        HBPEndBatter,

        // Named by the baseball app's converters (087).
        Error,
        /// <summary>
        /// Values are implicit and follow declaration order. Inserting a member shifts every later
        /// number, and any integer already saved for a later member would then read as a different
        /// result.
        /// </summary>
        Hit,
        NonOfficialTimeout,
        OfficialTimeout,
        Other,
        OtherStiked,
        Out,
        Play,
        PlayAfterBallIntereference,
        PlayAfterCatcherIntereference,
        PlayAfterStatcherRuleIntereference,
        Strikeout,
        Walk,

        // Named by the data builders of 077.
        BallInPlay,
        OutOfPlay,
        Automatic,
    }
}
