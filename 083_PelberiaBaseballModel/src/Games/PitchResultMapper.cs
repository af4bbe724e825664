using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Sorts pitch results into the groups the counts, the filters and the abbreviations use: balls,
    /// strikes taken, swinging strikes (foul tips included, as they are strikes at any count), fouls,
    /// balls in play and the rest. Swings are swinging strikes, fouls and balls in play.
    /// </summary>
    public static class PitchResultMapper
    {
        public static readonly IReadOnlyCollection<PitchResult> Balls = new[]
        {
            PitchResult.AutomaticBall, PitchResult.Ball, PitchResult.BallInDirt, PitchResult.IntentionalBall, PitchResult.Pitchout,
        };

        public static readonly IReadOnlyCollection<PitchResult> StrikesTaken = new[]
        {
            PitchResult.CalledStrike, PitchResult.CalledThirdStrike, PitchResult.Strike,
        };

        public static readonly IReadOnlyCollection<PitchResult> StrikesSwing = new[]
        {
            PitchResult.SwingingStrike, PitchResult.SwingingPitchout, PitchResult.MissedBunt, PitchResult.FoulTip, PitchResult.FoulTipOnBunt,
        };

        public static readonly IReadOnlyCollection<PitchResult> Fouls = new[]
        {
            PitchResult.FoulBall, PitchResult.FoulBallOnPitchout, PitchResult.FoulBunt,
        };

        public static readonly IReadOnlyCollection<PitchResult> Hits = new[]
        {
            PitchResult.HitIntoPlay, PitchResult.HitIntoPlayOnPitchout,
        };

        public static readonly IReadOnlyCollection<PitchResult> Others = new[]
        {
            PitchResult.None, PitchResult.Unknown, PitchResult.HitByPitch, PitchResult.NoPitch, PitchResult.NoData, PitchResult.VideoNotAvailable,
        };

        public static readonly IReadOnlyCollection<PitchResult> Swings = StrikesSwing.Concat(Fouls).Concat(Hits).ToArray();

        public static bool IsBall(this PitchResult value) => Balls.Contains(value);

        public static bool IsIntentionalBall(this PitchResult value) => value == PitchResult.IntentionalBall;

        public static bool IsStrikeTaken(this PitchResult value) => StrikesTaken.Contains(value);

        public static bool IsStrikeSwing(this PitchResult value) => StrikesSwing.Contains(value);

        public static bool IsStrike(this PitchResult value) => IsStrikeTaken(value) || IsStrikeSwing(value);

        public static bool IsFoul(this PitchResult value) => Fouls.Contains(value);

        public static bool IsFoulBunt(this PitchResult value) => value == PitchResult.FoulBunt;

        public static bool IsHit(this PitchResult value) => Hits.Contains(value);

        public static bool IsSwing(this PitchResult value) => Swings.Contains(value);

        public static bool IsOther(this PitchResult value) => Others.Contains(value);

        /// <summary>
        /// Modifiers that decide the pitch by rule instead of by its result.
        /// </summary>
        public static bool IsAutomaticModifier(this PitchResultModifier modifier)
            => modifier is PitchResultModifier.AutomaticBall or PitchResultModifier.AutomaticStrike or PitchResultModifier.IllegalPitch;

        /// <summary>
        /// Pitches with these modifiers were not thrown, so they count toward neither the balls,
        /// the strikes nor the pitcher's pitch total.
        /// </summary>
        public static bool ShouldIgnoreForCounts(this PitchResultModifier modifier)
            => modifier is PitchResultModifier.AutomaticBall or PitchResultModifier.AutomaticStrike or PitchResultModifier.NoPitch;
    }
}
