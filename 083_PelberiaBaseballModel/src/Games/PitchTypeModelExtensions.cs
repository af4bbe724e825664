namespace Pelberia.Baseball.Model.Games
{
    public static class PitchTypeModelExtensions
    {
        /// <summary>
        /// Fastballs (the softball rise and drop balls among them), the pitches that only mark a
        /// ball or a pitchout, and every other thrown pitch as off-speed.
        /// </summary>
        public static PitchCategory GetCategory(this PitchType pitchType) => pitchType switch
        {
            PitchType.None or PitchType.Unknown => PitchCategory.None,
            PitchType.Fastball or PitchType.FastballFourSeam or PitchType.FastballTwoSeam or PitchType.Cutter
                or PitchType.Sinker or PitchType.Riseball or PitchType.DropBall => PitchCategory.Fastball,
            PitchType.AutomaticBall or PitchType.IntentionalBall or PitchType.Pitchout => PitchCategory.Special,
            _ => PitchCategory.Offspeed,
        };

        /// <summary>
        /// Sort key of a pitch type in lists: its declared order, for both sports.
        /// </summary>
        public static int GetTypeSortIndex(this PitchType pitchType, bool isBaseball) => (int)pitchType;
    }
}
