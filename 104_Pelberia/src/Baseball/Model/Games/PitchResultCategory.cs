using JetBrains.Annotations;

namespace Pelberia.Baseball.Model.Games {
    public enum PitchResultCategory
    {
        [UsedImplicitly]
        None,

        [UsedImplicitly]
        StrikeLooking,

        [UsedImplicitly]
        StrikeSwinging,

        [UsedImplicitly]
        Foul,

        [UsedImplicitly]
        FoulBunt,

        [UsedImplicitly]
        Ball,

        [UsedImplicitly]
        Hit,

        [UsedImplicitly]
        HitByPitch,

        // The categories the legends, icons and the at-bat sequence views name besides the ones above.
        Unknown,
        Strike,
        SwingAndMiss,
        MarkedSwingAndMiss,
        Contact,
        Review,
        AtBat,
    }
}
