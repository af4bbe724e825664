
namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// None is the zero default, meaning the pitch result stands unmodified.
    /// </summary>
    public enum PitchResultModifier
    {
        None,
        AutomaticBall,
        AutomaticStrike,
        FoulTip,
        NoPitch,
        IllegalPitch,

        // Named by the baseball app's converters (087).
        IntentionalBall,
    }
}
