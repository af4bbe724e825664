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
    }
}
